namespace UPlatform
{
    /// <summary>
    /// Error codes the client adds to a reply's errors list itself.
    /// </summary>
    public enum Errors
    {
        INVALID_DATA
    }
}
