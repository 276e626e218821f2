/*
 * Shows a drag-hint arrow while an item selection scroll view is open. When shown, it takes the
 * selected customer's transform as its target, then places itself at the centre of the furniture
 * or cat card, which it finds by GameObject name. For furniture, the arrow is tilted a fixed -45
 * degrees and the text stays hidden. For cats, the arrow turns toward the target, and the text
 * shows only while the world has at most one cat. Hiding disables both renderers.
 */
using System;
using UnityEngine;
using Zenject;
using CatCafe.Managers;
using CatCafe.Instances;
using CatCafe.Behaviours;

namespace CatCafe.Animators
{
    public class DragHint : HintBase
    {
        private WorldManager _worldManager;
        private ItemSelectionScrollViewManager _itemSelectionScrollViewManager;

        private SpriteRenderer _renderer;
        private MeshRenderer _textRenderer;
        private RectTransform _origin;
        private Transform _target;

        [Inject]
        public void Inject(WorldManager worldManager, ItemSelectionScrollViewManager itemSelectionScrollViewManager)
        {
            _worldManager = worldManager;
            _itemSelectionScrollViewManager = itemSelectionScrollViewManager;
            // Each lookup takes the first matching component on this object or its children.
            _renderer = GetComponentInChildren<SpriteRenderer>();
            _textRenderer = GetComponentInChildren<MeshRenderer>();
        }

        public void Start()
        {
            // Puts the text on the "Dragging" sorting layer.
            _textRenderer.sortingLayerName = "Dragging";
        }

        public void Update()
        {
        }

        protected override void SetDisplayWidget(bool active)
        {
            if (active)
            {
                CustomerInstance[] cats = _worldManager.GetAllCustomersInWorld().ToArray();

                // If several customers are selected, the last one in the list becomes the target.
                foreach (CustomerInstance cat in cats)
                {
                    if (cat.Behaviour != null && cat.Behaviour.IsSelected)
                    {
                        _target = cat.Behaviour.transform;
                    }
                }

                if (_itemSelectionScrollViewManager.IsFurnitureScrollViewOpen())
                {
                    // If the card is not found, _origin keeps the card from an earlier call.
                    GameObject furnitureCardObject = GameObject.Find("FurnitureCard");
                    if (furnitureCardObject != null)
                    {
                        _origin = furnitureCardObject.transform as RectTransform;
                    }

                    if (_origin != null)
                    {
                        _renderer.enabled = active;
                        _textRenderer.enabled = false;

                        _renderer.transform.rotation = Quaternion.Euler(0, 0, -45);

                        // Converts the card's rect centre from its local space to world space.
                        Vector2 position = _origin.TransformPoint(_origin.rect.center);

                        transform.position = position;
                    }
                }
                else if (_itemSelectionScrollViewManager.IsCatScrollViewOpen())
                {
                    GameObject catCardObject = GameObject.Find("CatCard");
                    if (catCardObject != null)
                    {
                        _origin = catCardObject.transform as RectTransform;
                    }

                    if (_origin != null)
                    {
                        _renderer.enabled = active;

                        if (_worldManager.GetAllCats().Count <= 1)
                        {
                            _textRenderer.enabled = active;
                        }

                        Bounds bounds = _renderer.sprite.bounds;

                        Vector2 position = _origin.TransformPoint(_origin.rect.center);

                        transform.position = position;

                        // p2 is the sprite's top-left and p1 its bottom-right, so the arrow's axis
                        // is a diagonal. The angle from that axis to the target sets the rotation.
                        // Vector2.SignedAngle is signed (-180–180), so the rotation follows the target's side.
                        Vector2 p2 = (Vector2)bounds.max - new Vector2(bounds.size.x, 0);
                        Vector2 p1 = (Vector2)bounds.min + new Vector2(bounds.size.x, 0);

                        Vector2 vec10 = p2 - p1;
                        Vector2 tagetDire = _target.position - transform.position;

                        // Example: a square sprite gives vec10 = (-1, 1), which points up-left at
                        // 135 degrees. A target straight to the right, (1, 0), yields -135, which
                        // turns the arrow to point right.
                        float angle = Vector2.SignedAngle(vec10, tagetDire);

                        _renderer.transform.rotation = Quaternion.Euler(0, 0, angle);
                    }
                }
            }
            else
            {
                // Hiding turns off both the arrow and its text, whichever view was open.
                _renderer.enabled = active;
                _textRenderer.enabled = active;
            }
        }
    }
}
