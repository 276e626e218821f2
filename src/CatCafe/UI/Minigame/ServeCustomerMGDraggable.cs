/*
 * Drags an ingredient item in the serve-customer minigames and drops it on a cup or glass.
 * BeginMinigame finds ServeCustomerMinigame anywhere in the scene, disables the item when there is
 * none, and stores the home position. On release, every overlapping collider whose object
 * implements IServeCustomerDropTarget receives this item's BoxCollider2D through ManageCollision,
 * and the target reads myIngredient to decide what happens. The item then tweens back to StartPos.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CatCafe.UI.Minigame
{
    public class ServeCustomerMGDraggable : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        private ServeCustomerMinigame manager;

        [Header("Setup Variables")]
        public Vector2 StartPos;

        /// <summary>
        /// Stored as int and cast to the target's own enum, so the same number can name different
        /// ingredients in the coffee and sundae minigames.
        /// </summary>
        public int myIngredient;
        private bool selected = false;
        private Vector2 lastPos, mousePos;
        private bool _minigameHasBegun;

        private void Start()
        {
        }

        public void BeginMinigame()
        {
            _minigameHasBegun = true;

            // The search covers the whole scene, not just this item's parents.
            manager = FindObjectOfType<ServeCustomerMinigame>();
            if (!manager)
                this.enabled = false;

            StartPos = transform.position;
            lastPos = StartPos;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            selected = true;
            // Each drag starts from home, since the item is tweened back after every release.
            lastPos = StartPos;
            mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (selected)
            {
                // Uses a 0.75 by 0.75 box at the item's position, the same size the cups and
                // glasses use.
                Collider2D[] collisions = Physics2D.OverlapBoxAll(transform.position, new Vector2(0.75f, 0.75f), 0);
                for (int i = 0; i < collisions.Length; i++)
                {
                    var dropTarget = collisions[i].gameObject.GetComponent<IServeCustomerDropTarget>();
                    if (dropTarget != null)
                        dropTarget.ManageCollision(GetComponent<BoxCollider2D>());
                }
            }

            selected = false;
            // The item returns home even after a successful drop; targets that hide it do so
            // before this tween.
            transform.DOMove(StartPos, 0.2f, false);
        }

        public void OnDrag(PointerEventData eventData)
        {
            Vector2 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

            // Pointer movement is applied as a delta: (0, 0) to (0.2, 0.4) moves the item by (0.2,
            // 0.4).
            if (mousePos != pos)
            {
                pos -= mousePos;

                lastPos += pos;

                transform.position = lastPos;

                mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            }
        }

        /// <summary>
        /// Unity calls this message even though it is private; after a resume it returns the item
        /// home if the minigame has begun.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            if (!pause && _minigameHasBegun)
            {
                transform.DOMove(StartPos, 0.2f, false);
            }
        }
    }
}
