using UnityEngine;

namespace CatCafe.Animators
{
    /// <summary>
    /// Name label under a customer, with the bio button as a child. Hiding switches its renderers
    /// and colliders off rather than the object, so it keeps following the customer.
    /// </summary>
    public class CustomerNameRenderer : BehaviourWidget
    {
        private static readonly Color VIPTextColor = new Color(1f, 0.8f, 0.2f);

        /// <summary>
        /// Where the label sits relative to the customer's root bone.
        /// </summary>
        public Vector2 Offset = new Vector2(0f, -0.4f);

        private TextMesh _text;

        private void Awake()
        {
            _text = GetComponent<TextMesh>();
        }

        public void SetText(string text)
        {
            _text.text = text;
        }

        /// <summary>
        /// VIP names are gold; the alpha of a running fade is kept.
        /// </summary>
        public void SetToVIPTag(bool isVIP)
        {
            Color color = isVIP ? VIPTextColor : Color.white;
            color.a = _text.color.a;
            _text.color = color;
        }

        protected override void SetDisplayWidget(bool active)
        {
            foreach (Renderer childRenderer in GetComponentsInChildren<Renderer>(true))
            {
                childRenderer.enabled = active;
            }

            foreach (Collider2D childCollider in GetComponentsInChildren<Collider2D>(true))
            {
                childCollider.enabled = active;
            }
        }

        protected override void SetWidgetAlpha(float alpha)
        {
            base.SetWidgetAlpha(alpha);

            Color color = _text.color;
            color.a = alpha;
            _text.color = color;
        }
    }
}
