/*
 * Shows one cat's heart progress toward its next level as a fill bar and a "current/required"
 * label. The requirement comes from the cat manager, based on the cat's rarity and level. A full
 * bar switches to a pink fill with a glow and no border. Otherwise the fill and the label use the
 * incomplete colour and the border shows. Child references are resolved during injection, so they
 * are ready before SetupHeartMeterWithCatInstance is called.
 */
using System;
using CatCafe.Data;
using CatCafe.Instances;
using CatCafe.Managers;
using UnityEngine;
using UnityEngine.UI;
using Runaway.Extensions;
using Zenject;

namespace CatCafe.UI.CatInfo
{
    public class HeartMeter : MonoBehaviour
    {
        private long _currentHearts;
        private long _heartsRequiredToNextLevel;

        private Image _barFill;
        private Image _barBorder;
        private Image _barGlow;

        private Text _heartValue;

        private CatManager _catManager;

        [Inject]
        void Initialize(CatManager catManager)
        {
            _catManager = catManager;
            // References are looked up right after the manager is stored, so a setup call made any
            // time after injection finds them.
            GetReferences();
        }

        void GetReferences()
        {
            _barFill = transform.SearchForNamedChild<Image>("Bar/Image");
            _barBorder = transform.SearchForNamedChild<Image>("Bar/Border");
            _barGlow = transform.SearchForNamedChild<Image>("Bar/BarGlow");
            _heartValue = transform.SearchForNamedChild<Text>("HeartValue");
        }

        void Start()
        {
        }

        public void SetupHeartMeterWithCatInstance(CatInstance cat)
        {
            // Data must be a CatItemData, because its Rarity is read for the requirement lookup.
            CatItemData catItemData = cat.Data as CatItemData;

            _currentHearts = cat.HeartsForLevel;
            _heartsRequiredToNextLevel = _catManager.GetHeartRequirementsToUpgradeForRarityAndLevel(catItemData.Rarity, cat.Level);

            // set fill
            float fillAmount = (float)_currentHearts / (float)_heartsRequiredToNextLevel;
            // For example, 30 of 50 hearts gives a fill of 0.6. Unity clamps Image.fillAmount to
            // the range 0 to 1, so a surplus of hearts still shows a full bar.
            _barFill.fillAmount = fillAmount;

            if (_currentHearts >= _heartsRequiredToNextLevel)
            {
                _heartValue.color = Color.white;
                _barFill.color = ColourReference.GetColour(ColourEnum.HeartPink);

                _barBorder.enabled = false;
                _barGlow.enabled = true;
            }
            else
            {
                _heartValue.color = ColourReference.GetColour(ColourEnum.IncompleteBar);
                _barFill.color = ColourReference.GetColour(ColourEnum.IncompleteBar);

                _barBorder.enabled = true;
                _barGlow.enabled = false;
            }

            // The current count is capped in the label, so 70 hearts against 50 required shows
            // "50/50".
            _heartValue.text = Math.Min(_currentHearts, _heartsRequiredToNextLevel) + "/" + _heartsRequiredToNextLevel;

            return;
        }
    }
}
