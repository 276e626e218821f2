/*
 * Shows one coffee order card inside the coffee minigame. Each AddIngredient call clones the
 * sample image into the card's contents area, gives it the sprite for that drink ingredient and
 * records the value in Needs. When a dropped cup sets served, the next LateUpdate serves the
 * customer and exits the minigame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CatCafe.UI.Minigame
{
    public class CoffeeMGOrder : MGOrder
    {
        protected MinigameMakeCoffee _minigameMakeCoffee;

        protected override void Start()
        {
            base.Start();
            // The lookup searches this object and its ancestors, so the card must sit under the
            // MinigameMakeCoffee hierarchy or LateUpdate will have no target when served.
            _minigameMakeCoffee = GetComponentInParent<MinigameMakeCoffee>();
        }

        public override void AddIngredient(int ingredient)
        {
            base.AddIngredient(ingredient);

            // If no layout was chosen before the first ingredient, icons go into the 2x2 grid.
            if (_usingTransform == null)
            {
                _usingTransform = _contents2x2;
            }

            var image = Instantiate(_ingredientSample.gameObject).GetComponent<Image>();
            // Passing false keeps the clone's local layout values, so it is placed relative to the
            // grid instead of holding its world position.
            image.transform.SetParent(_usingTransform, false);
            image.sprite = _resourceManager.GetSpriteFromDrinkIngredient((MinigameMakeCoffee.Ingredient)ingredient);
            image.gameObject.SetActive(true);
            _ingredients.Add(image);
            Needs.Add(ingredient);
        }

        private void LateUpdate()
        {
            // served is set by Drink.ManageCollision during pointer-up; acting in LateUpdate and
            // then clearing the flag serves at most once per set.
            if (served)
            {
                _minigameMakeCoffee.ServeCustomer();
                _minigameMakeCoffee.ExitMinigame();
            }

            served = false;
        }
    }
}
