/*
 * Handler signature taking a sender object and a FurnitureEventArgs.
 */
using UnityEngine;
using CatCafe.Enums;

namespace CatCafe.Events
{
	public delegate void FurnitureEventHandler(object sender, FurnitureEventArgs e);
}
