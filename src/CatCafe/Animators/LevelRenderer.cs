using UnityEngine;

namespace CatCafe.Animators
{
    /// <summary>
    /// Shows the level a waiting customer wants. Hiding switches its renderers off rather than
    /// the object, so it keeps following the customer.
    /// </summary>
    public class LevelRenderer : BehaviourWidget
    {
        private TextMesh _levelText;

        private void Awake()
        {
            _levelText = GetComponentInChildren<TextMesh>(true);
        }

        public void SetLevel(int level)
        {
            _levelText.text = level.ToString();
        }

        protected override void SetDisplayWidget(bool active)
        {
            foreach (Renderer childRenderer in GetComponentsInChildren<Renderer>(true))
            {
                childRenderer.enabled = active;
            }
        }
    }
}
