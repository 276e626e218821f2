// Stand-in for UnityEngine.UI (uGUI): Image and RawImage, holding their sprite/texture and fill.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        float m_FillAmount = 1f;

        public Sprite sprite { get; set; }

        public bool preserveAspect { get; set; }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        public override Texture mainTexture
        {
            get { return sprite != null ? sprite.texture : base.mainTexture; }
        }

        /// <summary>Sizes the rect to the sprite's pixels (at the canvas's 100 reference pixels per unit).</summary>
        public void SetNativeSize()
        {
            if (sprite == null)
            {
                return;
            }
            RectTransform rt = rectTransform;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = sprite.rect.size * (100f / sprite.pixelsPerUnit);
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }

        public override Texture mainTexture
        {
            get { return texture != null ? texture : base.mainTexture; }
        }
    }
}
