namespace CatCafe.Managers
{
    /// <summary>
    /// The server's MailBody.mailType numbers.
    /// </summary>
    public enum MailTypes
    {
        Admin
    }
}
