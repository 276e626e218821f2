/*
 * Drives the draggable salad bowl with the same flow as WafflePlate, against a MinigameMakeSalad
 * manager and SaladMGOrder targets. Zenject calls Initialise to find and hide the four topping
 * images. BeginMinigame must run before any ingredient or drop, since it finds the manager and
 * records the home position. AddIngredient accepts each needed ingredient once, reveals its
 * topping, checks it off the order card and reports progress. Releasing over a SaladMGOrder serves
 * it only when the bowl is complete.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;
using CatCafe.Managers;
using CatCafe.Enums;
using UnityEngine.UI;
using CatCafe.Behaviours;
using CatCafe.UI.Minigame;
using Zenject;
using Runaway.Extensions;
using System.Collections.Generic;

public class SaladBowl : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IServeCustomerDropTarget
{
    private MinigameMakeSalad _manager;

    /// <summary>
    /// Replaced in BeginMinigame by the bowl's world position, which the drop and resume code tween
    /// back to.
    /// </summary>
    [HeaderAttribute("Setup Variables")]
    public Vector2 startPos;

    private ResourceManager _resourceManager;
    private AudioManager _audioManager;

    public List<MinigameMakeSalad.Ingredient> contents = new List<MinigameMakeSalad.Ingredient>();

    private bool selected;

    // internal variables
    private Vector2 lastPos;
    private Vector2 mousePos;
    private GameObject arrow;

    private Image _saladCapsicum;
    private Image _saladEggs;
    private Image _saladTomatoes;
    private Image _saladDressing;

    public bool colliding;

    private bool _minigameHasBegun = false;

    [Inject]
    public void Initialise(ResourceManager resourceManager, AudioManager audioManager)
    {
        _resourceManager = resourceManager;
        _audioManager = audioManager;

        // Toppings are looked up by name under the "Toppings" child and stay hidden until added.
        var top = transform.SearchForNamedChild("Toppings");
        _saladCapsicum = top.SearchForNamedChild<Image>("SaladCapsicum");
        _saladEggs = top.SearchForNamedChild<Image>("SaladEggs");
        _saladTomatoes = top.SearchForNamedChild<Image>("SaladTomatoes");
        _saladDressing = top.SearchForNamedChild<Image>("SaladDressing");

        _saladCapsicum.gameObject.SetActive(false);
        _saladEggs.gameObject.SetActive(false);
        _saladTomatoes.gameObject.SetActive(false);
        _saladDressing.gameObject.SetActive(false);            
    }

    public void BeginMinigame()
    {
        _minigameHasBegun = true;

        // The manager must sit on the great-grandparent; if it is missing, the component disables
        // itself.
        _manager = transform.parent.parent.parent.GetComponent<MinigameMakeSalad>();
        if (!_manager)
        {
            enabled = false;
        }
        startPos = transform.position;
        lastPos = startPos;
        arrow = transform.parent.parent.SearchForNamedChild("MakeSaladMGArrow").gameObject;
        arrow.SetActive(false);
    }

    public bool AddIngredient(int type)
    {
        return AddIngredient((MinigameMakeSalad.Ingredient)type);
    }

    public bool AddIngredient(MinigameMakeSalad.Ingredient ingredient) 
    {
        bool success = false;
        // Rejects an ingredient the order does not need or the bowl already holds; the else branch
        // plays the incorrect-action sound and fires the manager's feedback.
        if (_manager.IngredientsNeeded.Contains(ingredient) && !contents.Contains(ingredient))
        {
            success = true;
            contents.Add(ingredient);
            _manager.CustomerOrderCard.CheckOffNeeds((int)ingredient);

            _audioManager.PlaySFX(AudioEvent.MinigameSalad);

            switch (ingredient)
            {
                case MinigameMakeSalad.Ingredient.Capsicum:
                    _saladCapsicum.gameObject.SetActive(true);
                    break;
                case MinigameMakeSalad.Ingredient.Egg:
                    _saladEggs.gameObject.SetActive(true);
                    break;
                case MinigameMakeSalad.Ingredient.Tomatoes:
                    _saladTomatoes.gameObject.SetActive(true);
                    break;
                case MinigameMakeSalad.Ingredient.Vinaigrette:
                    _saladDressing.gameObject.SetActive(true);
                    break;
            }

            // Contents hold only distinct needed items, so for distinct needs, reaching the needed
            // count completes the order. Example: the order needs Egg, Tomatoes and Vinaigrette;
            // after Egg and Tomatoes the count is 2 of 3, and Vinaigrette makes 3, which calls
            // OrderReadyToDeliver.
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

        // Also runs for refused attempts, so the manager always receives the current count.
        _manager.ProgressUpdated(contents.Count);

        return success;
    }

    public void ManageCollision(Collider2D other)
    {
        // Only the release frame of the left button counts, so merely passing over targets while
        // dragging does nothing.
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
            else if (other.GetComponent<SaladMGOrder>())
            {
                if (other.GetComponent<SaladMGOrder>().served)
                {
                    return;
                }

                // Serving needs a complete bowl; otherwise the order stays unserved and the
                // contents are kept.
                if (_manager.IngredientsNeeded.Count != contents.Count) 
                {
                    return;
                }

                other.GetComponent<SaladMGOrder>().served = true;
                contents.Clear();
            }
        }
    }

    #region Dragging
    public void OnPointerDown(PointerEventData eventData)
    {
        selected = true;
        // Each drag restarts from the home position rather than from the bowl's current place.
        lastPos = startPos;
        mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (selected)
        {
            // A 0.75 by 0.75 world-unit box around the bowl finds overlaps, and only SaladMGOrder
            // hits reach ManageCollision.
            var overlaps = Physics2D.OverlapBoxAll(transform.position, new Vector2(0.75f, 0.75f), 0.0f);

            for (int i = 0; i < overlaps.Length; i++)
            {
                if (overlaps[i].gameObject.GetComponent<SaladMGOrder>())
                {
                    ManageCollision(overlaps[i].gameObject.GetComponent<BoxCollider2D>());
                }
            }
        }
        selected = false;

        // Returns home in 0.2 seconds whether or not anything was served.
        transform.DOMove(startPos, 0.2f);
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector2 curMousePos = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // Moves the bowl by the pointer's world-space change; for example, a move from (0, 2) to
        // (-0.4, 2.5) adds (-0.4, 0.5) to lastPos. A still pointer changes nothing.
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
        // When the app resumes mid-minigame, the bowl returns home so an interrupted drag does not
        // leave it stranded.
        if (!pause && _minigameHasBegun)
        {
            transform.DOMove(startPos, 0.2f);
        }
    }
}
