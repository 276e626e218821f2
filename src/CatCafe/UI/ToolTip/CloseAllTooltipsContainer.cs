/*
 * A UI component that, on Awake, stores in ParentCanvas the nearest Canvas found on itself or its
 * parents.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace CatCafe.UI.ToolTip {
    public class CloseAllTooltipsContainer : UIBehaviour {
        public Canvas ParentCanvas;

        private void Awake () {
            ParentCanvas = GetComponentInParent<Canvas> ();
        }
    }
}
