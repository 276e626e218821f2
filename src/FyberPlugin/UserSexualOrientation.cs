/*
 * Four lowercase values numbered 0 to 3, with unknown last.
 */
namespace FyberPlugin
{
    public enum UserSexualOrientation
    {
        straight,
        bisexual,
        gay,
        unknown
    }
}
