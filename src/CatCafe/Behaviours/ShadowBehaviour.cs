using CatCafe.Animators;
using UnityEngine;
using Zenject;

namespace CatCafe.Behaviours
{
    /// <summary>
    /// Shadow sized slightly larger than its owner.
    /// </summary>
    public class ShadowBehaviour : MonoBehaviour
    {
        public class Factory : Factory<ShadowBehaviour>
        {
            [Inject]
            public void Initialise()
            {
            }
        }

        private ShadowRenderer _shadowRenderer;
        private const float _shadowPadding = 0.2f;

        private void Awake()
        {
            _shadowRenderer = GetComponentInChildren<ShadowRenderer>();
        }

        public void SetOpacity(float opacity)
        {
            _shadowRenderer.SetOpacity(opacity);
        }
        
        public void SetSize(Vector2 size)
        {
            // Adds 0.2 to each axis; a 1.5 x 1 size gives a 1.7 x 1.2 shadow.
            _shadowRenderer.SetSize(size + Vector2.one * _shadowPadding);
        }

        public void SetShadowVisible(bool visible)
        {
            _shadowRenderer.SetShadowVisible(visible);
        }
    }
}
