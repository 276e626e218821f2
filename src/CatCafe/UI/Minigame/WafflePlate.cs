/*
 * Drives a draggable waffle plate: the player drags it, and on release it looks for a
 * WaffleMGOrder underneath before tweening home. AddIngredient accepts each needed ingredient
 * once, shows its topping, checks it off the order card and reports progress to the
 * MinigameMakeWaffles manager. Zenject calls Initialise to find and hide the topping images.
 * BeginMinigame must run before any ingredient or drop, since it finds the manager and records the
 * home position. An order is served only when the plate holds as many ingredients as are needed,
 * and serving empties contents.
 */
using CatCafe.Behaviours;
using CatCafe.Enums;
using CatCafe.Managers;
using DG.Tweening;
using Runaway.Extensions;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace CatCafe.UI.Minigame
{
    public class WafflePlate : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IServeCustomerDropTarget
    {
        private MinigameMakeWaffles _manager;

        /// <summary>
        /// Overwritten by BeginMinigame with the plate's world position, so the Inspector value
        /// only matters before then.
        /// </summary>
        [HeaderAttribute("Setup Variables")]
        public Vector2 startPos;

        private ResourceManager _resourceManager;
        private AudioManager _audioManager;

        public List<MinigameMakeWaffles.Ingredient> contents = new List<MinigameMakeWaffles.Ingredient>();

        /// <summary>
        /// True from pointer down to pointer up; OnPointerUp searches for orders only while it is
        /// set.
        /// </summary>
        private bool selected;

        // internal variables
        private Vector2 lastPos;
        private Vector2 mousePos;
        private GameObject arrow;

        private Image _waffleSyrup;
        private Image _waffleBananas;
        private Image _waffleBerries;
        private Image _waffleCream;

        public bool colliding;

        private bool _minigameHasBegun = false;

        [Inject]
        public void Initialise(ResourceManager resourceManager, AudioManager audioManager)
        {
            _resourceManager = resourceManager;
            _audioManager = audioManager;

            // The four topping images live under a "Toppings" child and start hidden;
            // AddIngredient reveals them one at a time.
            var top = transform.SearchForNamedChild("Toppings");
            _waffleSyrup = top.SearchForNamedChild<Image>("WaffleSyrup");
            _waffleBananas = top.SearchForNamedChild<Image>("WaffleBanana");
            _waffleBerries = top.SearchForNamedChild<Image>("WaffleBerries");
            _waffleCream = top.SearchForNamedChild<Image>("WaffleCream");

            _waffleSyrup.gameObject.SetActive(false);
            _waffleBananas.gameObject.SetActive(false);
            _waffleBerries.gameObject.SetActive(false);
            _waffleCream.gameObject.SetActive(false);
        }

        public void BeginMinigame()
        {
            _minigameHasBegun = true;

            // The manager is taken from the great-grandparent; if none is found, the component
            // disables itself.
            _manager = transform.parent.parent.parent.GetComponent<MinigameMakeWaffles>();
            if (!_manager)
            {
                enabled = false;
            }
            startPos = transform.position;
            lastPos = startPos;
            arrow = transform.parent.parent.SearchForNamedChild("MakeWafflesMGArrow").gameObject;
            arrow.SetActive(false);
        }

        public bool AddIngredient(int type)
        {
            return AddIngredient((MinigameMakeWaffles.Ingredient)type);
        }

        public bool AddIngredient(MinigameMakeWaffles.Ingredient ingredient)
        {
            bool success = false;
            // Accepts only an ingredient the order needs and the plate does not already hold; a
            // duplicate or unneeded one takes the else branch.
            if (_manager.IngredientsNeeded.Contains(ingredient) && !contents.Contains(ingredient))
            {
                success = true;
                contents.Add(ingredient);
                _manager.CustomerOrderCard.CheckOffNeeds((int)ingredient);

                _audioManager.PlaySFX(AudioEvent.MinigameSalad);

                switch (ingredient)
                {
                    case MinigameMakeWaffles.Ingredient.Syrup:
                        _waffleSyrup.gameObject.SetActive(true);
                        break;
                    case MinigameMakeWaffles.Ingredient.Banana:
                        _waffleBananas.gameObject.SetActive(true);
                        break;
                    case MinigameMakeWaffles.Ingredient.Berry:
                        _waffleBerries.gameObject.SetActive(true);
                        break;
                    case MinigameMakeWaffles.Ingredient.Cream:
                        _waffleCream.gameObject.SetActive(true);
                        break;
                }

                // Contents hold only distinct needed items, so for a list of distinct needs, equal
                // counts mean the order is complete. Example: the order needs Syrup and Cream;
                // after Syrup the count is 1 of 2, a second Syrup is refused, and Cream makes 2 of
                // 2, which calls OrderReadyToDeliver.
                if (_manager.IngredientsNeeded.Count == contents.Count)
                {
                    _manager.OrderReadyToDeliver();
                }
            }
            else
            {
                _audioManager.PlaySFX(AudioEvent.MinigameIncorrectAction);
                _manager.FireIncorrectIngredientFeedback();
            }

            // Progress is reported after every attempt, accepted or refused, with the current
            // count.
            _manager.ProgressUpdated(contents.Count);

            return success;
        }

        public void ManageCollision(Collider2D other)
        {
            // Acts only in the frame the left mouse button is released, so overlaps during a drag
            // do nothing.
            if (Input.GetMouseButtonUp(0))
            {
                if (other.GetComponent<ServeCustomerMGDraggable>())
                {
                    if (AddIngredient(other.GetComponent<ServeCustomerMGDraggable>().myIngredient))
                    {
                        var image = other.GetComponent<Image>();

                        // turn off enabled sprite, if back group exists, turn that on
                        var emptyBowl = other.transform.parent.SearchForNamedChild<Image>("EmptyBowl");

                        if (emptyBowl != null)
                        {
                            image.gameObject.SetActive(false);
                            emptyBowl.gameObject.SetActive(true);
                        }
                    }
                }
                else if (other.GetComponent<WaffleMGOrder>())
                {
                    if (other.GetComponent<WaffleMGOrder>().served)
                    {
                        return;
                    }

                    // An incomplete plate cannot serve; the order stays unserved and the contents
                    // are kept.
                    if (_manager.IngredientsNeeded.Count != contents.Count)
                    {
                        return;
                    }

                    other.GetComponent<WaffleMGOrder>().served = true;
                    contents.Clear();
                }
            }
        }

        #region Dragging
        public void OnPointerDown(PointerEventData eventData)
        {
            selected = true;
            // Drag offsets accumulate from the home position, not from wherever an unfinished
            // return tween left the plate.
            lastPos = startPos;
            mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (selected)
            {
                // Searches a 0.75 by 0.75 world-unit box around the plate and passes only
                // WaffleMGOrder hits to ManageCollision.
                var overlaps = Physics2D.OverlapBoxAll(transform.position, new Vector2(0.75f, 0.75f), 0.0f);

                for (int i = 0; i < overlaps.Length; i++)
                {
                    if (overlaps[i].gameObject.GetComponent<WaffleMGOrder>())
                    {
                        ManageCollision(overlaps[i].gameObject.GetComponent<BoxCollider2D>());
                    }
                }
            }
            selected = false;

            // Tweens back home over 0.2 seconds whether or not an order was served.
            transform.DOMove(startPos, 0.2f);
        }

        public void OnDrag(PointerEventData eventData)
        {
            Vector2 curMousePos = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // Example: the pointer moves from (1, 1) to (1.5, 1.2), so (0.5, 0.2) is added to
            // lastPos and the plate follows; an unchanged pointer skips the update.
            if (mousePos != curMousePos)
            {
                Vector2 delta = curMousePos - mousePos;
                lastPos += delta;
                transform.position = lastPos;

                mousePos = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);
            }
        }

        #endregion

        public void OnApplicationPause(bool pause)
        {
            // On resume after the minigame has begun, the plate returns home, which covers a drag
            // that the pause cut short.
            if (!pause && _minigameHasBegun)
            {
                transform.DOMove(startPos, 0.2f);
            }
        }
    }
}
