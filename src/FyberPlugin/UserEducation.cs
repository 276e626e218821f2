/*
 * Nine education levels numbered 0 to 8, where other is 0 and none is 1.
 */
namespace FyberPlugin
{
    public enum UserEducation
    {
        other,
        none,
        high_school,
        in_college,
        some_college,
        associates,
        bachelors,
        masters,
        doctorate
    }
}
