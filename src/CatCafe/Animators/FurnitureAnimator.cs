/*
 * Draws a furniture piece with a main sprite and an optional foreground sprite, both fetched by
 * furniture ID from the resource manager. Injection finds the child "ForegroundRenderer". Each
 * frame, after the base update, the foreground's sorting order is worked out again from the
 * object's position. Tint and tint reset are copied onto the foreground as well.
 */
using UnityEngine;
using Spine.Unity;
using Zenject;

using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Managers;
using Runaway.Extensions;

namespace CatCafe.Animators
{
    public class FurnitureAnimator : RendererBase
    {
        private ResourceManager _resourceManager;
        private SpriteRenderer _foregroundRenderer;

        #region Setup

        [Inject]
        private void Initialize(ResourceManager resourceManager)
        {
            _resourceManager = resourceManager;
            // Update and the tint overrides check this field for null before they use it.
            _foregroundRenderer = transform.SearchForNamedChild<SpriteRenderer>("ForegroundRenderer");
        }

        #endregion

        #region Getters and Initialization

        public SpriteRenderer Renderer
        {
            get { return _renderer; }
        }

        public SpriteRenderer ForegroundRenderer
        {
            get { return _foregroundRenderer; }
        }

        public void SetFurnitureSprite(FurnitureItemData furnitureData)
        {
            Renderer.sprite = _resourceManager.GetSpriteFromFurnitureID(furnitureData.ID);

            // The foreground sprite is set only when the data asks for it. If not, the foreground
            // keeps whatever sprite it had.
            if (furnitureData.UsesForegroundRenderer)
            {
                _foregroundRenderer.sprite = _resourceManager.GetForegroundSpriteFromFurnitureID(furnitureData.ID);
            }
        }

        #endregion

        #region Update Loop, Animation Control

        private void Update()
        {
            base.Update();

            if (_foregroundRenderer != null)
            {
                // The depth point is the foreground's bottom edge: the object's y minus half the
                // height of the foreground bounds.
                Vector2 result = new Vector2(transform.position.x, transform.position.y - _foregroundRenderer.bounds.extents.y);

                // Lower y sorts in front, and x breaks ties at 100 per unit. Example: position
                // (2.0, 1.5) with extents.y 0.5 gives point (2.0, 1.0), so the order is -1000 -
                // 200 + 2 = -1198.
                _foregroundRenderer.sortingOrder = -(int)(result.y * 1000) - (int)(result.x * 100) + 2;
            }
        }

        #endregion

        #region Graphics

        public override void SetRendererTint(Color color)
        {
            base.SetRendererTint(color);

            if (_foregroundRenderer != null)
            {
                _foregroundRenderer.color = color;
            }
        }

        public override void ResetRendererTint()
        {
            base.ResetRendererTint();

            if (_foregroundRenderer != null)
            {
                // White removes the tint, to match the base reset.
                _foregroundRenderer.color = Color.white;
            }
        }

        #endregion

    }
}
