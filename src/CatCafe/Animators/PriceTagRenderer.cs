/*
 * Finds the PriceText label under the child Canvas in Awake and lets callers replace its text.
 */
using CatCafe.Enums;
using Runaway.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace CatCafe.Animators
{
public class PriceTagRenderer : MonoBehaviour
{
       private Text _priceText;

        private void Awake()
        {
                _priceText = transform.SearchForNamedChild<Text>("Canvas/PriceText");
        }

        public void SetLabelText(string text)
        {
                _priceText.text = text;
        }
}
}
