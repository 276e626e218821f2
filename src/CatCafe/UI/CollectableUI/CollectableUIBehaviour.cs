using UnityEngine;
using Zenject;

namespace CatCafe.UI.CollectableUI
{
    /// <summary>
    /// Collectable shown on the UI; MainInstaller binds its factory, which no code calls yet.
    /// </summary>
    public class CollectableUIBehaviour : MonoBehaviour
    {
        public class Factory : Factory<CollectableUIBehaviour>
        {
        }
    }
}
