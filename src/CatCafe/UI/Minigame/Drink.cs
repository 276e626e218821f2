/*
 * Drives the cup the player drags in the coffee minigame. Zenject injects the managers, and
 * BeginMinigame must run before any drag or ingredient, since it finds the MinigameMakeCoffee
 * three parents up and records the home position. Ingredients arrive through AddIngredient, either
 * directly or when a ServeCustomerMGDraggable is released over the cup. Each needed, not yet added
 * ingredient goes into contents and ticks the order card, and once the count matches the order the
 * cup can be dropped on a CoffeeMGOrder to mark it served. Every release tweens the cup back to
 * startPos.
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
    public class Drink : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IServeCustomerDropTarget
    {
        private MinigameMakeCoffee _manager;

        [Header("Setup Variables")]
        public List<MinigameMakeCoffee.Ingredient> contents = new List<MinigameMakeCoffee.Ingredient>();
        public Vector2 startPos;

        private ResourceManager _resourceManager;
        private AudioManager _audioManager;

        private bool selected = false;
        private Vector2 lastPos, mousePos;

        private GameObject arrow;
        public bool colliding = false;
        private bool _minigameHasBegun;

        [Inject]
        public void Initialise(ResourceManager resourceManager, AudioManager audioManager)
        {
            _resourceManager = resourceManager;
            _audioManager = audioManager;
        }

        public void BeginMinigame()
        {
            _minigameHasBegun = true;

            // The hierarchy must place MinigameMakeCoffee exactly three levels above the cup; if
            // it is absent the component disables itself.
            _manager = transform.parent.parent.parent.GetComponent<MinigameMakeCoffee>();
            if (!_manager)
                this.enabled = false;

            startPos = transform.position;
            lastPos = startPos;

            // The guide arrow lives next to the cup under the grandparent and starts hidden.
            arrow = transform.parent.parent.SearchForNamedChild("MakeCoffeeMGArrow", false).gameObject;
            arrow.SetActive(false);
        }

        /// <summary>
        /// Integer entry point, used for ServeCustomerMGDraggable.myIngredient, which stores
        /// ingredients as int.
        /// </summary>
        public bool AddIngredient(int type)
        {
            return AddIngredient((MinigameMakeCoffee.Ingredient)type);
        }

        public bool AddIngredient(MinigameMakeCoffee.Ingredient ingredient)
        {
            bool added = false;
            // An ingredient is accepted only when the order needs it and the cup lacks it, so a
            // repeat counts as wrong: with Coffee and Milk needed, a second Milk plays the
            // incorrect sound and fires the incorrect feedback.
            if (_manager.ingredientsNeeded.Contains(ingredient) && !contents.Contains(ingredient))
            {
                added = true;

                contents.Add(ingredient);
                _manager.CustomerOrderCard.CheckOffNeeds((int)ingredient);

                switch (ingredient)
                {
                    // Coffee and Tea both switch the cup to the full sprite; Sugar and Milk only
                    // play a sound.
                    case MinigameMakeCoffee.Ingredient.Coffee:
                        _audioManager.PlaySFX(AudioEvent.MakeCoffee);
                        GetComponent<Image>().sprite = _resourceManager.GetSpriteFromMinigame("CupFull");
                        break;

                    case MinigameMakeCoffee.Ingredient.Tea:
                        _audioManager.PlaySFX(AudioEvent.MakeCoffee);
                        GetComponent<Image>().sprite = _resourceManager.GetSpriteFromMinigame("CupFull");
                        break;

                    case MinigameMakeCoffee.Ingredient.Sugar:
                        _audioManager.PlaySFX(AudioEvent.StirringSugar);
                        break;

                    case MinigameMakeCoffee.Ingredient.Milk:
                        _audioManager.PlaySFX(AudioEvent.MakeCoffee);
                        break;

                    default:
                        break;
                }

                // contents holds only distinct needed ingredients, so equal counts mean the order
                // is complete: with three needed, the third correct add calls OrderReadyToDeliver.
                if (_manager.ingredientsNeeded.Count == contents.Count)
                {
                    _manager.OrderReadyToDeliver();
                }
            }
            else
            {
                // Wrong Ingredient
                _audioManager.PlaySFX(AudioEvent.MinigameIncorrectAction);
                _manager.FireIncorrectIngredientFeedback();
            }

            // Progress is reported after both right and wrong drops, always with the current
            // number of accepted ingredients.
            _manager.ProgressUpdated(contents.Count);

            return added;
        }

        public void ManageCollision(Collider2D other)
        {
            // Acts only in the frame the left button is released, which is when the pointer-up
            // handlers call this.
            if (Input.GetMouseButtonUp(0))
            {
                if (other.GetComponent<ServeCustomerMGDraggable>())
                {
                    AddIngredient(other.GetComponent<ServeCustomerMGDraggable>().myIngredient);
                }
                else if (other.GetComponent<CoffeeMGOrder>())
                {
                    // An order already marked served this frame is ignored, so one release cannot
                    // serve it twice before its LateUpdate runs.
                    if (other.GetComponent<CoffeeMGOrder>().served)
                        return;

                    // An incomplete cup cannot be served.
                    if (_manager.ingredientsNeeded.Count != contents.Count)
                        return;

                    other.GetComponent<CoffeeMGOrder>().served = true;

                    // Emptying the cup stops the same drink from being served again.
                    contents.Clear();
                }
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            selected = true;
            // The cup always returns home after a release, so each drag starts from startPos.
            lastPos = startPos;
            mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (selected)
            {
                // Collects colliders within a 0.75 by 0.75 box around the cup; only objects with a
                // CoffeeMGOrder are passed on, together with their BoxCollider2D.
                Collider2D[] collisions = Physics2D.OverlapBoxAll(transform.position, new Vector2(0.75f, 0.75f), 0);
                for (int i = 0; i < collisions.Length; i++)
                {
                    if (collisions[i].gameObject.GetComponent<CoffeeMGOrder>())
                    {
                        ManageCollision(collisions[i].gameObject.GetComponent<BoxCollider2D>());
                    }
                }
            }

            selected = false;
            // The cup tweens back over 0.2 seconds whether or not the drop did anything.
            transform.DOMove(startPos, 0.2f, false);
        }

        public void OnDrag(PointerEventData eventData)
        {
            Vector2 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

            // Moves by the pointer's change since the last event: mousePos (1, 1) and pointer
            // (1.5, 1.2) give a delta of (0.5, 0.2), which is added to lastPos.
            if (mousePos != pos)
            {
                pos -= mousePos;

                lastPos += pos;

                transform.position = lastPos;

                // Read from the input again because pos now holds the delta, not the pointer
                // position.
                mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            }
        }

        public void OnApplicationPause(bool pause)
        {
            // On resume the cup snaps home so it is not left mid-drag; this waits for
            // BeginMinigame because startPos is set there.
            if (!pause && _minigameHasBegun)
            {
                transform.DOMove(startPos, 0.2f, false);
            }
        }
    }
}
