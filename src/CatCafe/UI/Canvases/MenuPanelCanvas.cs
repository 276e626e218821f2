/*
 * Declares a canvas type with no members beyond BaseGameCanvas's own.
 */
using UnityEngine;
using Zenject;
using DG.Tweening;


namespace CatCafe.UI.Canvases
{
    public class MenuPanelCanvas : BaseGameCanvas
    {

    }
}
