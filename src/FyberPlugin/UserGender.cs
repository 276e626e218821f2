/*
 * Three lowercase values numbered 0 to 2, with other last.
 */
namespace FyberPlugin
{
    public enum UserGender
    {
        male,
        female,
        other
    }
}
