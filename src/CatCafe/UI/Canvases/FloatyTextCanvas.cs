using UnityEngine;
using CatCafe.Signals;
using Zenject;
using DG.Tweening;
using CatCafe.UI.Base;
using DG.Tweening.Core.Easing;


namespace CatCafe.UI.Canvases
{
    /// <summary>
    /// Screen layer with no behaviour beyond BaseGameCanvas.
    /// </summary>
    public class FloatyTextCanvas : BaseGameCanvas
    {
		
    }
}
