/*
 * Handler signature taking a sender object and an IAPFailedEventArgs.
 */
namespace CatCafe.Events
{
    public delegate void IAPFailedEventHandler(object sender, IAPFailedEventArgs e);
}
