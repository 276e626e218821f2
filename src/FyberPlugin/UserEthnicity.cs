/*
 * Nine lowercase values numbered 0 to 8, with other last at 8.
 */
namespace FyberPlugin
{
    public enum UserEthnicity
    {
        asian,
        black,
        hispanic,
        indian,
        middle_eastern,
        native_american,
        pacific_islander,
        white,
        other
    }
}
