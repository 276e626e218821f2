// Stand-in for UnityEngine.UI (uGUI): Graphic and MaskableGraphic, the drawn UI elements; they hold their colour, nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        static Texture2D s_WhiteTexture;

        Color m_Color = Color.white;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public CanvasRenderer canvasRenderer
        {
            get { return GetComponent<CanvasRenderer>(); }
        }

        /// <summary>The texture drawn with: a blank white one unless a subclass has its own.</summary>
        public virtual Texture mainTexture
        {
            get { return s_WhiteTexture ?? (s_WhiteTexture = new Texture2D(4, 4)); }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
