using CatCafe.Animators;
using CatCafe.Managers;
using CatCafe.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CatCafe.Behaviours
{
    /// <summary>
    /// CleanupBehaviour.
    /// </summary>
    public class CleanupBehaviour : InteractableBehaviour
    {
        /// <summary>
        /// On tap start.
        /// </summary>
        /// <param name="data">Data.</param>
        public override void OnTapStart(PointerEventData data)
        {
        }
    }
}
