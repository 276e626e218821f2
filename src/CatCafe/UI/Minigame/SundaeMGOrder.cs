/*
 * Shows one sundae order card in the sundae minigame. Each AddIngredient clones the sample icon
 * into the contents area with the sundae ingredient sprite and adds the value to Needs.
 * IcecreamGlass sets served when a complete glass is dropped on the card, and the next LateUpdate
 * serves the customer and exits the minigame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CatCafe.UI.Minigame
{
    public class SundaeMGOrder : MGOrder
    {
        protected MinigameMakeSundae _minigameMakeSundae;

        protected override void Start()
        {
            base.Start();
            // Resolved from this object or its ancestors; LateUpdate depends on it when served.
            _minigameMakeSundae = GetComponentInParent<MinigameMakeSundae>();
        }

        public override void AddIngredient(int ingredient)
        {
            base.AddIngredient(ingredient);

            // The 2x2 grid is the fallback layout when none was chosen earlier.
            if (_usingTransform == null)
            {
                _usingTransform = _contents2x2;
            }

            var image = Instantiate(_ingredientSample.gameObject).GetComponent<Image>();
            // false keeps the clone's local layout values under the grid.
            image.transform.SetParent(_usingTransform, false);
            image.sprite = _resourceManager.GetSpriteFromSundaeIngredient((MinigameMakeSundae.Ingredient)ingredient);
            image.gameObject.SetActive(true);
            _ingredients.Add(image);
            Needs.Add(ingredient);
        }

        private void LateUpdate()
        {
            // Clearing served after every LateUpdate makes one drop trigger one serve and exit.
            if (served)
            {
                _minigameMakeSundae.ServeCustomer();
                _minigameMakeSundae.ExitMinigame();
            }

            served = false;
        }
    }
}
