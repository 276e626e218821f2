namespace Runaway
{
    /// <summary>
    /// Named by the Logger alias of MinigameMakeSmoothie.cs, which logs nothing through it.
    /// </summary>
    public static class Logger
    {
    }
}
