// Stand-in for UnityEngine.UI (uGUI): Mask, Shadow and Outline; they hold their settings, nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Mask : UIBehaviour
    {
    }

    public class Shadow : UIBehaviour
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
    }

    public class Outline : Shadow
    {
    }
}
