/*
 * A parameterless callback signature that returns nothing.
 */
using UnityEngine;

namespace CatCafe.UI.InputBlocking
{
	public delegate void OnBlockerDismissedHandler();
}
