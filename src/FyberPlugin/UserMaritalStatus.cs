/*
 * Five lowercase status values numbered 0 to 4, with single first.
 */
namespace FyberPlugin
{
    public enum UserMaritalStatus
    {
        single,
        relationship,
        married,
        divorced,
        engaged
    }
}
