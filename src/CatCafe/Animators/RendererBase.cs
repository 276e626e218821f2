/*
 * Draws an object with its first child SpriteRenderer, found in Awake, and ties its draw order to
 * its position every frame. As an IRenderer for static sprites, its animation calls do nothing and
 * the current mode is always Idle. Sprite, tint, sorting layer and offset calls act on the sprite
 * or the transform.
 */
using CatCafe.Enums;
using UnityEngine;

namespace CatCafe.Animators
{
    public class RendererBase : MonoBehaviour, IRenderer
    {
        protected SpriteRenderer _renderer;

        private void Awake()
        {
            _renderer = GetComponentInChildren<SpriteRenderer>();
        }
        
        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        protected void Update()
        {
                if(_renderer != null)
                {
                        // Sorting uses the sprite's bottom edge, which is the centre y minus half
                        // the bounds height.
                        Vector2 renderPoint = new Vector2(transform.position.x, transform.position.y - _renderer.bounds.extents.y);

                        // Lower and further-left points draw on top. For example, a bottom point
                        // of (1.5, -2.0) gives 2000 - 150 = 1850. The y term is weighted ten times
                        // more than x, so height dominates the order.
                        _renderer.sortingOrder = -(int)(renderPoint.y * 1000f) - (int)(renderPoint.x * 100f);
                }        
        }

        public AnimationMode GetCurrentMode()
        {
            return AnimationMode.Idle;
        }

        public void PlayAnimationOneShot(string animation)
        {
            
        }

        public void QueueAnimation(string animation)
        {
           
        }

        public void SetAnimation(string animation)
        {
            
        }

        public void SetFaceRight(bool right)
        {
            
        }

        public void SetMode(AnimationMode mode)
        {
            
        }

        public void TransitionToMode(string mode)
        {
            
        }

        public void SetResourcePath(string path)
        {
                // Loads the sprite from a Resources folder; a path that matches nothing leaves the
                // sprite empty.
                _renderer.sprite = Resources.Load<Sprite>(path);
        }

        public Vector2 GetRendererSize()
        {
                return _renderer.bounds.size;
        }

        public virtual void SetRendererTint(Color color)
        {
                _renderer.color = color;
        }

        public virtual void ResetRendererTint()
        {
                _renderer.color = Color.white;
        }

        public void SetSortingLayer(string sortingLayer)
        {
                _renderer.sortingLayerName = sortingLayer;
        }

        public void SetAnimationSpeedModifier(float modifier)
        {

        }

        public void SetAnimatorOffset(Vector2 offset)
        {
                transform.localPosition = offset;
        }

        public void UnsetRendererSprite()
        {
                if(_renderer != null)
                {
                        _renderer.sprite = null;
                }
        }
    }
}
