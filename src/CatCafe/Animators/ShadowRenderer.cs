/*
 * Controls a shadow sprite found among its children in Awake, setting its drawn size, its
 * visibility and a white colour whose alpha carries the opacity.
 */
using CatCafe.Enums;
using UnityEngine;

namespace CatCafe.Animators
{
public class ShadowRenderer : MonoBehaviour
{
        private SpriteRenderer _renderer;


        private void Awake()
        {
                _renderer = GetComponentInChildren<SpriteRenderer>();
        }


        public void SetSize(Vector2 size)
        {
                _renderer.size = size;
        }

        public void SetOpacity(float opacity)
        {
                _renderer.color = new Color(1.0f, 1.0f, 1.0f, opacity);
        }

        public void SetShadowVisible(bool visible)
        {
                _renderer.enabled = visible;
        }
}
}
