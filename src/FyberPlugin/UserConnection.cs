/*
 * Two connection kinds: wifi 0 and three_g 1.
 */
namespace FyberPlugin
{
    public enum UserConnection
    {
        wifi,
        three_g
    }
}
