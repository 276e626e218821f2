/*
 * A callback signature that receives one bool named accepted.
 */
namespace CatCafe.UI
{
    public delegate void OnDialogueDismissedHandler(bool accepted);
}
