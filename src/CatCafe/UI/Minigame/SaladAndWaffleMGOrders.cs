/*
 * Defines the order types for the salad and waffle minigames, which differ only in the ingredient
 * sprite lookup and in the parent minigame they report to. Adding an ingredient shows a copy of
 * the sample icon in the order's content area and records the ingredient in Needs. When the served
 * flag is set, LateUpdate tells the parent minigame to serve the customer and exit.
 */
using CatCafe.Managers;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CatCafe.UI.Minigame
{
    public class SaladMGOrder : MGOrder
    {
        protected MinigameMakeSalad _minigameMakeSalad;

        protected override void Start()
        {
            base.Start();

            _minigameMakeSalad = GetComponentInParent<MinigameMakeSalad>();
        }

        /// <summary>
        /// The int ingredient is cast to MinigameMakeSalad.Ingredient for the sprite lookup. Icons
        /// go into _contents2x2 unless another container was already chosen.
        /// </summary>
        public override void AddIngredient(int ingredient)
        {
            base.AddIngredient(ingredient);
            if (_usingTransform == null)
            {
                _usingTransform = _contents2x2;
            }
            var newItem = Instantiate(_ingredientSample.gameObject).GetComponent<Image>();

            // Passing false for worldPositionStays keeps the sample's local layout under the new
            // parent.
            newItem.transform.SetParent(_usingTransform, false);
            newItem.sprite = _resourceManager.GetSpriteFromSaladIngredient((MinigameMakeSalad.Ingredient)ingredient);
            newItem.gameObject.SetActive(true);
            _ingredients.Add(newItem);
            Needs.Add(ingredient);
        }

        /// <summary>
        /// This runs after every Update in the frame. Because served is cleared each frame, one
        /// serve request triggers ServeCustomer and ExitMinigame only once.
        /// </summary>
        void LateUpdate()
        {
            if (served)
            {
                _minigameMakeSalad.ServeCustomer();
                _minigameMakeSalad.ExitMinigame();
            }
            served = false;
        }
    }
    public class WaffleMGOrder : MGOrder
    {
        protected MinigameMakeWaffles _minigameMakeWaffles;

        protected override void Start()
        {
            base.Start();

            _minigameMakeWaffles = GetComponentInParent<MinigameMakeWaffles>();
        }

        /// <summary>
        /// This follows the same steps as the salad order, but takes its sprites from the waffle
        /// ingredient lookup.
        /// </summary>
        public override void AddIngredient(int ingredient)
        {
            base.AddIngredient(ingredient);
            if (_usingTransform == null)
            {
                _usingTransform = _contents2x2;
            }
            var newItem = Instantiate(_ingredientSample.gameObject).GetComponent<Image>();

            newItem.transform.SetParent(_usingTransform, false);
            newItem.sprite = _resourceManager.GetSpriteFromWaffleIngredient((MinigameMakeWaffles.Ingredient)ingredient);
            newItem.gameObject.SetActive(true);
            _ingredients.Add(newItem);
            Needs.Add(ingredient);
        }

        void LateUpdate()
        {
            if (served)
            {
                _minigameMakeWaffles.ServeCustomer();
                _minigameMakeWaffles.ExitMinigame();
            }
            served = false;
        }
    }
}
