/*
 * Handler signature taking a sender object and a ShopEventArgs.
 */
using UnityEngine;


namespace CatCafe.Events
{
    public delegate void ShopEventHandler(object sender, ShopEventArgs e);
}
