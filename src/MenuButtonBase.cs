/*
 * Base button tied to a UI menu controller, with an empty highlight hook for subclasses.
 */
using UnityEngine;
using UnityEngine.UI;
using CatCafe.UIControllers;
using CatCafe.UI;

public class MenuButtonBase : MonoBehaviour
{
    // Menu for this button.
    public UIMenuController Controller;

    public virtual void SetButtonHighlightStatus(bool highlighted)
    {
    }
}
