/*
 * Turns one level-up reward string into display data: a description string, a sprite, a quantity
 * and, for currencies, the currency type. The text before a colon picks the reward kind and the
 * text after it sets the quantity. An underscore anywhere in the string switches the description
 * to a cat name from the cat database. Some sprites arrive through callbacks, so listeners wait
 * for OnImageFinishedLoading, which passes this object; HasLoadedImage records that it has fired.
 */
using System;
using UnityEngine;
using CatCafe.Enums;
using CatCafe.Managers;

namespace CatCafe.UI
{
    public class PlayerLevelUpRewardDisplayable
    {
        public string itemDescription;
        public Sprite itemSprite;
        /// <summary>
        /// Stays 1 unless the reward string has a quantity after a colon.
        /// </summary>
        public int itemQuantity = 1;
        public Currency Currency;
        public bool CurrencyReward;
        public bool HasLoadedImage;
        /// <summary>
        /// Set once by the constructor and not used anywhere else in this class.
        /// </summary>
        public int Index;

        private ResourceManager _resourceManager;
        private DataManager _dataManager;

        public PlayerLevelUpRewardDisplayable(int index, ResourceManager resourceManager, DataManager dataManager)
        {
            Index = index;
            _resourceManager = resourceManager;
            _dataManager = dataManager;
        }

        public delegate void ImageFinishedLoadingHandler(PlayerLevelUpRewardDisplayable displayable);
        public event ImageFinishedLoadingHandler OnImageFinishedLoading;

        public void SetRewardString(string reward)
        {
            // For example, "SC:250" splits into "SC", which picks the case below, and "250", which
            // becomes itemQuantity.
            string[] rewardData = reward.Split(new char[] { ':' });

            switch (rewardData[0])
            {
                case "Tokens":
                    itemDescription = "TOKEN_PLURAL";
                    Currency = Currency.Tokens;
                    CurrencyReward = true;
                    // The sprite is stored and the event raised inside the callback, whenever the
                    // resource manager delivers the sprite.
                    _resourceManager.GetSpriteFromCurrencyAsync(Currency, delegate (Sprite sprite) {
                        itemSprite = sprite;
                        HandleFinishedLoadingDisplayableImage(itemSprite);
                    });
                    break;
                case "HC":
                    itemDescription = "REWARD_HC";
                    Currency = Currency.HC;
                    CurrencyReward = true;
                    _resourceManager.GetSpriteFromCurrencyAsync(Currency, delegate (Sprite sprite) {
                        itemSprite = sprite;
                        HandleFinishedLoadingDisplayableImage(itemSprite);
                    });
                    break;
                case "SC":
                    itemDescription = "REWARD_FISH";
                    Currency = Currency.SC;
                    CurrencyReward = true;
                    _resourceManager.GetSpriteFromCurrencyAsync(Currency, delegate (Sprite sprite) {
                        itemSprite = sprite;
                        HandleFinishedLoadingDisplayableImage(itemSprite);
                    });
                    break;
                case "CAT":
                    itemDescription = "GENERIC_CAT_UNLOCKED";
                    itemSprite = _resourceManager.GetSpriteFromEnum(IconSpriteType.CatNew);
                    HandleFinishedLoadingDisplayableImage(itemSprite);
                    break;
                case "EXPAND":
                    itemDescription = "REWARD_EXPANSION";
                    _resourceManager.GetSpriteFromCustomisationID("FURN_015", HandleFinishedLoadingDisplayableImage);
                    break;
                // Any other kind leaves the description and sprite unset, and the load event is
                // not raised from this switch.
                default:
                    break;
            }

            if (rewardData.Length == 2)
            {
                // int.Parse accepts the appended trailing space under its default number style. A
                // non-numeric quantity throws FormatException.
                var quantityString = rewardData[1] + " ";
                itemQuantity = int.Parse(quantityString);
            }

            // Runs after the switch on the whole string, colon part included. For example, "A_B"
            // looks up cat "B", replaces the description with its name and raises the load event
            // again with the new-cat icon.
            string[] splitReward = reward.Split(new char[] { '_' });

            if (splitReward.Length > 1)
            {
                string catName = _dataManager.CatsDB.GetByID(splitReward[1]).Name;
                itemDescription = catName;
                HandleFinishedLoadingDisplayableImage(_resourceManager.GetSpriteFromEnum(IconSpriteType.CatNew));
            }
            
        }

        /// <summary>
        /// Stores the sprite, marks it loaded and notifies listeners. It can run more than once for
        /// one reward, as in the underscore branch.
        /// </summary>
        private void HandleFinishedLoadingDisplayableImage(Sprite sprite)
        {
            itemSprite = sprite;
            HasLoadedImage = true;
            if (OnImageFinishedLoading != null)
            {
                OnImageFinishedLoading(this);
            }
        }
    }
}
