/*
 * Debug hooks for the shop and FCM systems. The pack checks ask the shop manager whether a pack
 * containing a given cat or furniture ID can be bought, and log the answer. Other methods step or
 * reset the inventory's IAP tier, reload the shop, or log the currently active IAP pack IDs. The
 * FCM methods grant a subscription item or move the stored renewal and bonus-claim dates back, so
 * that expiry states can be reached without waiting. The last two methods shift time forward and
 * force the rate prompt.
 */
using System.Collections.Generic;
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Managers;
using CatCafe.UI.ToolTip;
using Helpshift;
using Newtonsoft.Json;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace CatCafe.Tests
{
    public class ShopTests : MonoBehaviour 
    {
        [Inject]
        private ShopManager _shopManager;
        [Inject]
        private InventoryManager _inventoryManager;
        [Inject]
        private TimeManager _timeManager;
        [Inject]
        private ItemManager _itemManager;
        [Inject] 
        private FCMManager _fcmManager;
        [Inject]
        private WorldManager _worldManager;
        [Inject]
        private RatePromptManager _ratePromptManager;

        /// <summary>
        /// The log line has the form "ID: True" or "ID: False".
        /// </summary>
        private void LogPurchaseCheckResult(bool result, string item)
        {
            Debug.Log(item + ": " + result);
        }

        public void CheckCanGiveBonChan()
        {
            string catToCheck = "CAT_003";
            bool result = _shopManager.PlayerCanPurchasePackContainingCatID(catToCheck);
            LogPurchaseCheckResult(result, catToCheck);
        }

        public void CheckCanGiveOri()
        {
            string catToCheck = "CAT_032";
            bool result = _shopManager.PlayerCanPurchasePackContainingCatID(catToCheck);
            LogPurchaseCheckResult(result, catToCheck);
        }
        
        public void CheckCanGiveBasicFloor()
        {
            string floorToCheck = "FURN_018";
            bool result = _shopManager.PlayerCanPurchasePackContainingFurnitureID(floorToCheck);
            LogPurchaseCheckResult(result, floorToCheck);
        }

        public void CheckCanGiveLightFloor()
        {
            string floorToCheck = "FURN_021";
            bool result = _shopManager.PlayerCanPurchasePackContainingFurnitureID(floorToCheck);
            LogPurchaseCheckResult(result, floorToCheck);
        }

        public void GetSampleTieredIAPID()
        {
            // The returned collection is read as a List<string>, and its IDs are logged on one
            // line separated by commas.
            List<string> sampleIAPs = _shopManager.GetActiveAndAvailableIAPPacks(false) as List<string>;
            string output = string.Join(",", sampleIAPs.ToArray());
            Debug.Log(output);
        }

        public void IncrementIAPTier()
        {
            _inventoryManager.IncrementIAPTier();
        }

        public void DecrementIAPTier()
        {
            _inventoryManager.DecrementIAPTier();
        }

        public void ResetIAPTier()
        {
            _inventoryManager.ResetIAPTier();
        }

        public void ForceNewShopItems()
        {
            // The shop is reloaded first, then the active packs are requested again, this time
            // with true where GetSampleTieredIAPID passes false.
            _shopManager.ForceReloadShop();
            _shopManager.GetActiveAndAvailableIAPPacks(true);
        }

        public void GiveFCMDays()
        {
            // Builds an FCMSubscription item with the value 3 and hands it to the item manager
            // together with the true flag.
            ItemInfoInstance subscriptionItem = new ItemInfoInstance(ItemType.FCMSubscription, "FCM", 3);
            _itemManager.GiveItem(subscriptionItem, true);
        }
        
        public void CancelFCM()
        {
            _fcmManager.WipeFCM();
        }

        public void FCMLastDay()
        {
            // The renewal date is set to now minus (days renewed for - 1), and the bonus-claim
            // date moves back by the same amount from its own stored value. For example, with 30
            // days the renewal date becomes 29 days ago, which puts now on the last day of a
            // period counted from that date.
            var fcmDaysRenewedFor = (int)_worldManager.GetFCMDaysRenewedFor();
            _worldManager.SetFCMLastRenewalDate(_timeManager.GetLocalisedTime().Subtract(System.TimeSpan.FromDays(fcmDaysRenewedFor - 1)));
            _fcmManager.UpdateBonusCurrencyClaimedDate(_worldManager.GetFCMLastBonusCurrencyClaimedDate().Subtract(System.TimeSpan.FromDays(fcmDaysRenewedFor - 1)));
        }
        
        public void FCMDayAfter()
        {
            // Like FCMLastDay, but both dates move back by the full renewal length. With 30 days
            // the renewal date becomes 30 days ago, one day past the period. The two updates touch
            // separate dates, so their order here does not matter.
            var fcmDaysRenewedFor = (int)_worldManager.GetFCMDaysRenewedFor();
            _fcmManager.UpdateBonusCurrencyClaimedDate(_worldManager.GetFCMLastBonusCurrencyClaimedDate().Subtract(System.TimeSpan.FromDays(fcmDaysRenewedFor)));
            _worldManager.SetFCMLastRenewalDate(_timeManager.GetLocalisedTime().Subtract(System.TimeSpan.FromDays(fcmDaysRenewedFor)));
        }

        public void SkipOneWeek()
        {
            // Advances the time manager's clock by seven days through its cheat method.
            _timeManager.CheatTime(System.TimeSpan.FromDays(7));
        }

        public void RatePrompt()
        {
            _ratePromptManager.DebugForceShowRatePrompt();
        }    
    }
}
