/*
 * Canvas type whose GameStarted override only defers to the BaseGameCanvas implementation.
 */
using UnityEngine;
using Zenject;
using DG.Tweening;


namespace CatCafe.UI.Canvases
{
    public class PopupMenuCanvas : BaseGameCanvas
    {

        public override void GameStarted()
        {
            base.GameStarted();
        }

        
    }
}
