/*
 * Drives the glass dragged in the sundae minigame, with the same flow as the coffee cup. Injection
 * also finds the four topping images under the "Toppings" child and hides them, so it must run
 * before any ingredient is added. BeginMinigame finds MinigameMakeSundae three parents up and
 * stores the home position. Each accepted ingredient plays the correct sound, shows its topping
 * and ticks the order card, and a dropped ingredient item is swapped for an "EmptyBowl" sibling
 * when one exists. Once all needed ingredients are in, dropping the glass on a SundaeMGOrder marks
 * it served; every release tweens the glass back to startPos.
 */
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
    public class IcecreamGlass : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IServeCustomerDropTarget
    {
        private MinigameMakeSundae _manager;

        [Header("Setup Variables")]
        public List<MinigameMakeSundae.Ingredient> contents = new List<MinigameMakeSundae.Ingredient>();
        public Vector2 startPos;

        private ResourceManager _resourceManager;
        private AudioManager _audioManager;

        private bool selected = false;
        private Vector2 lastPos, mousePos;

        private GameObject arrow;

        private Image _chocTopping;
        private Image _waferTopping;
        private Image _cherryTopping;
        private Image _candyTopping;

        public bool colliding = false;
        private bool _minigameHasBegun;

        [Inject]
        public void Initialise(ResourceManager resourceManager, AudioManager audioManager)
        {
            _resourceManager = resourceManager;
            _audioManager = audioManager;

            // The topping images are looked up by name once, at injection, and stay hidden until
            // their ingredient is added.
            var toppings = transform.SearchForNamedChild("Toppings");
            _chocTopping = toppings.SearchForNamedChild<Image>("ChocTopping");
            _waferTopping = toppings.SearchForNamedChild<Image>("WaferTopping");
            _cherryTopping = toppings.SearchForNamedChild<Image>("CherryTopping");
            _candyTopping = toppings.SearchForNamedChild<Image>("CandyTopping");

            _chocTopping.gameObject.SetActive(false);
            _waferTopping.gameObject.SetActive(false);
            _cherryTopping.gameObject.SetActive(false);
            _candyTopping.gameObject.SetActive(false);
        }

        public void BeginMinigame()
        {
            _minigameHasBegun = true;

            // MinigameMakeSundae must sit exactly three levels above the glass; if it is missing
            // the component disables itself.
            _manager = transform.parent.parent.parent.GetComponent<MinigameMakeSundae>();
            if (!_manager)
                this.enabled = false;

            startPos = transform.position;
            lastPos = startPos;

            // The guide arrow is a sibling branch under the grandparent and starts hidden.
            arrow = transform.parent.parent.SearchForNamedChild("MakeSundaeMGArrow", false).gameObject;
            arrow.SetActive(false);
        }

        /// <summary>
        /// Integer overload for ServeCustomerMGDraggable.myIngredient, cast to the sundae enum.
        /// </summary>
        public bool AddIngredient(int type)
        {
            return AddIngredient((MinigameMakeSundae.Ingredient)type);
        }

        public bool AddIngredient(MinigameMakeSundae.Ingredient ingredient)
        {
            bool added = false;
            // Only needed ingredients not yet in the glass are accepted; a repeated ingredient
            // takes the wrong-ingredient branch, sound and feedback included.
            if (_manager.IngredientsNeeded.Contains(ingredient) && !contents.Contains(ingredient))
            {
                added = true;

                contents.Add(ingredient);
                _manager.CustomerOrderCard.CheckOffNeeds((int)ingredient);
                // Unlike the coffee cup, every correct ingredient plays the same sound, and the
                // switch below changes only visuals.
                _audioManager.PlaySFX(AudioEvent.MinigameCorrectAction);

                switch (ingredient)
                {
                    // Each case reveals the topping image found during injection; values without a
                    // case are still counted, just not shown.
                    case MinigameMakeSundae.Ingredient.Candy:
                        _candyTopping.gameObject.SetActive(true);
                        break;

                    case MinigameMakeSundae.Ingredient.Cherries:
                        _cherryTopping.gameObject.SetActive(true);
                        break;

                    case MinigameMakeSundae.Ingredient.ChocSauce:
                        _chocTopping.gameObject.SetActive(true);
                        break;

                    case MinigameMakeSundae.Ingredient.Wafers:
                        _waferTopping.gameObject.SetActive(true);
                        break;

                    default:
                        break;
                }

                // Because contents holds distinct needed ingredients, equal counts mean the sundae
                // is complete: with two needed, the second correct add calls OrderReadyToDeliver.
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

            // Progress is reported after every attempt, right or wrong, as the count of accepted
            // ingredients.
            _manager.ProgressUpdated(contents.Count);

            return added;
        }

        public void ManageCollision(Collider2D other)
        {
            // Runs only in the frame the left button is released, matching the pointer-up callers.
            if (Input.GetMouseButtonUp(0))
            {
                if (other.GetComponent<ServeCustomerMGDraggable>())
                {
                    // The dragged item's look changes only when the ingredient was accepted.
                    if (AddIngredient(other.GetComponent<ServeCustomerMGDraggable>().myIngredient))
                    {
                        var image = other.GetComponent<Image>();
                        // The empty-bowl image is searched under the dragged item's parent; when
                        // none is found the item stays visible and simply tweens home.
                        var emptyBowl = other.transform.parent.SearchForNamedChild<Image>("EmptyBowl");

                        if (emptyBowl != null)
                        {
                            image.gameObject.SetActive(false);
                            emptyBowl.gameObject.SetActive(true);
                        }
                    }
                }
                else if (other.GetComponent<SundaeMGOrder>())
                {
                    // Ignores an order already marked served, so overlapping colliders in one
                    // release cannot serve twice.
                    if (other.GetComponent<SundaeMGOrder>().served)
                        return;

                    // The glass must hold every needed ingredient before it can be served.
                    if (_manager.IngredientsNeeded.Count != contents.Count)
                        return;

                    other.GetComponent<SundaeMGOrder>().served = true;
                    // Emptying contents stops the same sundae from being served again.
                    contents.Clear();
                }
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            selected = true;
            // Drags always start from home, since the glass is tweened back after each release.
            lastPos = startPos;
            mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (selected)
            {
                // Looks for SundaeMGOrder objects in a 0.75 by 0.75 box around the glass and
                // passes each one's BoxCollider2D.
                Collider2D[] collisions = Physics2D.OverlapBoxAll(transform.position, new Vector2(0.75f, 0.75f), 0);
                for (int i = 0; i < collisions.Length; i++)
                {
                    if (collisions[i].gameObject.GetComponent<SundaeMGOrder>())
                    {
                        ManageCollision(collisions[i].gameObject.GetComponent<BoxCollider2D>());
                    }
                }
            }

            selected = false;
            // The return tween runs whether or not the drop served anything.
            transform.DOMove(startPos, 0.2f, false);
        }

        public void OnDrag(PointerEventData eventData)
        {
            Vector2 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

            // Moves by the pointer's change since the last event: going from (2, 0) to (2.3, -0.1)
            // shifts lastPos by (0.3, -0.1).
            if (mousePos != pos)
            {
                pos -= mousePos;

                lastPos += pos;

                transform.position = lastPos;

                // Re-read from input because pos was overwritten with the delta.
                mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            }
        }

        public void OnApplicationPause(bool pause)
        {
            // After an unpause the glass returns home; before BeginMinigame there is no startPos
            // to return to.
            if (!pause && _minigameHasBegun)
            {
                transform.DOMove(startPos, 0.2f, false);
            }
        }
    }
}
