/*
 * Sizes and tints a grid cell's sprite. Awake must run first, because both setters use the
 * SpriteRenderer it caches.
 */
using UnityEngine;

namespace CatCafe.Animators
{
    public class CellRenderer : MonoBehaviour
    {
        private SpriteRenderer _cellSprite;

        public CellRenderer()
        {
        }

        private void Awake()
        {
            // GetComponentInChildren checks this object itself before its children.
            _cellSprite = GetComponentInChildren<SpriteRenderer>();
        }

        public void SetCellSize(float size, float padding = 0f)
        {
            // Scales evenly by size minus padding. For example, size 1 and padding 0.1 give 0.9 on
            // every axis, z included.
            _cellSprite.transform.localScale = Vector3.one * (size - padding);
        }

        public void SetCellColor(Color color)
        {
            _cellSprite.color = color;
        }
    }
}
