using UnityEngine;
using CatCafe.Signals;
using Zenject;
using DG.Tweening;
using CatCafe.UI.Base;
using DG.Tweening.Core.Easing;


namespace CatCafe.UI.Canvases
{
    public class PopupMenuCanvas : BaseGameCanvas
    {

        /// <summary>
        /// Overridden only to call the base; any extra start logic belongs after base.GameStarted.
        /// </summary>
        public override void GameStarted()
        {
            base.GameStarted();
        }

        
    }
}
