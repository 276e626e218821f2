/*
 * Declares an empty class that holds no state and has no members.
 */
using CatCafe.Enums;
using UnityEngine;
using Zenject;

namespace CatCafe.UIControllers
{
    public class PopupStackController
    {

	}
}
