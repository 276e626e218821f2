/*
 * Shows one smoothie order card in the smoothie minigame. AddIngredient clones the sample image
 * into the card's contents area, sets the smoothie ingredient sprite and records the value in
 * Needs. When served becomes true, the next LateUpdate serves the customer, exits the minigame and
 * clears the flag.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CatCafe.UI.Minigame
{
    public class SmoothieMGOrder : MGOrder
    {
        protected MinigameMakeSmoothie _minigameMakeSmoothie;

        protected override void Start()
        {
            base.Start();
            // Found on this object or an ancestor; LateUpdate needs it once the order is served.
            _minigameMakeSmoothie = GetComponentInParent<MinigameMakeSmoothie>();
        }

        public override void AddIngredient(int ingredient)
        {
            base.AddIngredient(ingredient);

            // With no layout chosen before the first ingredient, icons go into the 2x2 grid.
            if (_usingTransform == null)
            {
                _usingTransform = _contents2x2;
            }

            var image = Instantiate(_ingredientSample.gameObject).GetComponent<Image>();
            // Passing false keeps local layout values, so the clone fits the grid instead of its
            // world position.
            image.transform.SetParent(_usingTransform, false);
            image.sprite = _resourceManager.GetSpriteFromSmoothieIngredient((MinigameMakeSmoothie.Ingredient)ingredient);
            image.gameObject.SetActive(true);
            _ingredients.Add(image);
            Needs.Add(ingredient);
        }

        private void LateUpdate()
        {
            // Handled in LateUpdate, after input has set served for the frame, and the flag is
            // cleared every frame so each serve happens once.
            if (served)
            {
                _minigameMakeSmoothie.ServeCustomer();
                _minigameMakeSmoothie.ExitMinigame();
            }

            served = false;
        }
    }
}
