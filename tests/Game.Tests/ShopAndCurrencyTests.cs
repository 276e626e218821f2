/*
 * Drives a running café through the shared Cafe fixture to check the shop, the currencies, club
 * membership and levelling, mostly by sending tap and frame commands along scene paths and then
 * reading manager state. xUnit hands one Cafe to every test of a class, so state left by one test
 * reaches the next. The constructor therefore dismisses dialogs, closes the shop and clears the
 * error list first, and most tests end by asserting no errors. Private helpers put the game into
 * the state a test needs. Each of the two further classes gets its own Cafe, one for a fresh save
 * and one for the last level.
 */
using System;
using System.Linq;
using CatCafe.Enums;
using CatCafe.Events;
using CatCafe.Instances;
using CatCafe.Managers;
using CatCafe.UI;
using CatCafe.UI.ToolTip;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UPlatform;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Opening the shop, buying with in-game currency, buying with real money, timed and tiered offers, club
    /// membership, the daily club bonus, hard currency kept on the backend, XP and level-up, the currency tooltip.
    /// </summary>
    public class ShopAndCurrencyTests : IClassFixture<Cafe>
    {
        /// <summary>
        /// Scene path of the menu's shop button. A tap opens the shop, and a tap while it is open
        /// closes it, which CloseShop relies on.
        /// </summary>
        const string ShopButton = "MenuPanelCanvasInstance/ResizableCanvas/MenuPanelRoot/MenuPanel/ShopButton";
        /// <summary>
        /// Internal so that the other test classes in this file can read the status panel's
        /// currency widgets by path.
        /// </summary>
        internal const string StatusPanel = "StatusViewCanvasInstance/ResizableCanvas/StatusPanelRoot/StatusPanel";
        /// <summary>
        /// Buy button on the detail card. Some purchases need a second tap on it to confirm, as the
        /// gem basket test shows.
        /// </summary>
        const string BuyButton = "Canvas/ShopCardInformationUI/ShopCardInformationCard/BuyButton";
        /// <summary>
        /// Ends in a slash so that a dialog's name can be appended directly.
        /// </summary>
        internal const string Dialogs = "Canvas/ModalDialogueContainer/";

        /// <summary>
        /// One instance per test class, used by its tests in turn, so each test inherits what the
        /// previous one left.
        /// </summary>
        readonly Cafe cafe;

        public ShopAndCurrencyTests(Cafe cafe)
        {
            this.cafe = cafe;
            // Dialogs go first, so that CloseShop's taps are not blocked. Errors are cleared last,
            // so anything logged while tidying up is not charged to the test.
            cafe.DismissDialogs();
            CloseShop();
            cafe.Errors.Clear();
        }

        [Fact]
        public void MenuButtonOpensTheShopWithTheDaysCardsAndTheCurrencyShortcutOpensItAtThatSection()
        {
            // Closing first makes the next tap on the shop button open the shop rather than close
            // it.
            CloseShop();
            cafe.Run("tap " + ShopButton, "frames 40");

            ShopUI shop = cafe.Get<ShopUI>();
            Assert.True(shop.gameObject.activeInHierarchy);
            string[] packs = shop.GetComponentsInChildren<ShopCard>().Select(c => c.ShopPackData.ID).ToArray();
            Assert.Contains("PACK_HC_SMALL", packs);
            Assert.Contains("PACK_BASKET_GOOD", packs);
            // Upgrade items are matched by the I_UP_ prefix rather than by a fixed ID.
            Assert.Contains(packs, id => id.StartsWith("I_UP_"));
            Assert.Contains("$0.00", cafe.Run("dump Canvas/ShopUI"));

            CloseShop();
            // Scrolled to the top (1) first, so that reading 0.18 afterwards, to three decimal
            // places, shows the currency shortcut itself moved the shop.
            shop.GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
            cafe.Run("tap " + StatusPanel + "/HC/ShopButton", "frames 40");
            Assert.True(shop.gameObject.activeInHierarchy);
            Assert.Equal(0.18f, shop.GetComponent<ScrollRect>().verticalNormalizedPosition, 3);
            Assert.Empty(cafe.Errors);
        }

        [Fact]
        public void BuyingAnUpgradeItemWithCoinsSpendsThePriceAndGivesTheItem()
        {
            // Two cats bring three upgrade items to the next day's shop; the third card of their row is tapped by its Name[2] path.
            TwoCatsAndANewDay();
            InventoryManager inventory = cafe.Get<InventoryManager>();
            // Cafe.PathOf gives the card's scene path; the suffix picks the card with index 2
            // under an Items row.
            ShopCard card = OpenShopCard(c => c.ShopPackData.PackType == ShopPackType.Item && Cafe.PathOf(c).EndsWith("/Items/ShopCard[2]"));
            string item = card.ShopPackData.ContentList[0].ItemID;
            // Both totals are read before the tap, so the checks compare changes rather than
            // absolute values that earlier tests in the shared café have moved.
            long coins = inventory.GetCurrency(Currency.SC);
            long owned = inventory.GetCatUpgradeItemQuantityForID(item);

            cafe.Run("tap " + BuyButton, "frames 60");

            // Price is cast to long to compare with the coin total. Coins must drop by exactly the
            // price, and the owned count must rise by one.
            Assert.Equal(coins - (long)card.ShopPackData.Price, inventory.GetCurrency(Currency.SC));
            Assert.Equal(owned + 1, inventory.GetCatUpgradeItemQuantityForID(item));
            Assert.Empty(cafe.Errors);
        }

        [Fact]
        public void BuyingABasketWithGemsTakesAConfirmingTapAndOpensIt()
        {
            InventoryManager inventory = cafe.Get<InventoryManager>();
            // Tops the wallet up with 50 gems before an HC-priced delivery pack is chosen.
            inventory.ModifyCurrency(Currency.HC, 50);
            ShopCard card = OpenShopCard(c => c.ShopPackData.PackType == ShopPackType.Delivery && c.ShopPackData.PriceCurrency == Currency.HC);
            long hc = inventory.GetCurrency(Currency.HC);

            // The first tap only arms the purchase: after 10 frames the gem total must be
            // unchanged. The second tap confirms, and the price is taken.
            cafe.Run("tap " + BuyButton, "frames 10");
            Assert.Equal(hc, inventory.GetCurrency(Currency.HC));
            cafe.Run("tap " + BuyButton, "frames 30");

            Assert.Equal(hc - (long)card.ShopPackData.Price, inventory.GetCurrency(Currency.HC));
            // The delivery controller shows the basket's rewards. They are hidden again, so the
            // next test does not start with them on screen.
            Assert.True(cafe.Get<CatCafe.UIControllers.DeliveryController>().RewardsShowing);
            cafe.Get<CatCafe.UIControllers.DeliveryController>().HideRewards();
            cafe.Run("frames 10");
            Assert.Empty(cafe.Errors);
        }

        [Fact]
        public void ShortOfTokensTheBuyAsksToGetMoreAndSpendsNothing()
        {
            InventoryManager inventory = cafe.Get<InventoryManager>();
            // Tokens are zeroed on the saved inventory directly, bypassing ModifyCurrency, so the
            // customisation pack cannot be afforded.
            cafe.Get<WorldManager>().GetInventory().Tokens = 0;
            ShopCard card = OpenShopCard(c => c.ShopPackData.PackType == ShopPackType.Customisation);
            string furniture = card.ShopPackData.ContentList[0].ItemID;
            long stored = inventory.GetFurnitureQuantityForID(furniture);

            cafe.Run("tap " + BuyButton, "frames 30");

            // Still zero tokens and the same stored furniture count show that the refused buy
            // changed nothing.
            Assert.Equal(0, inventory.GetCurrency(Currency.Tokens));
            Assert.Equal(stored, inventory.GetFurnitureQuantityForID(furniture));
            Assert.True(Cafe.Shown(Dialogs + "PurchaseMoreCurrencyPanel"));
            // Accepting the prompt opens the shop at the tokens' section.
            cafe.Get<ShopUI>().GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
            cafe.Run("tap " + Dialogs + "PurchaseMoreCurrencyPanel/DismissButton", "frames 40");
            Assert.False(Cafe.Shown(Dialogs + "PurchaseMoreCurrencyPanel"));
            Assert.Equal(0f, cafe.Get<ShopUI>().GetComponent<ScrollRect>().verticalNormalizedPosition, 3);
            Assert.Empty(cafe.Errors);
        }

        [Fact]
        public void TheGamesStartOnALaterDayMakesANewShopRotation()
        {
            ShopManager shop = cafe.Get<ShopManager>();
            // GameStarted runs once first, so a rotation for the current day exists and the daily
            // reset check must be false.
            shop.GameStarted();
            ShopItemInstance[] yesterdays = shop.GetNonIAPInstances().ToArray();
            Assert.False(shop.CheckShopDailyReset());

            // One day later on the game clock, the check reports a reset until GameStarted runs
            // again.
            cafe.Get<TimeManager>().CheatTime(TimeSpan.FromDays(1));
            Assert.True(shop.CheckShopDailyReset());
            shop.GameStarted();
            Assert.False(shop.CheckShopDailyReset());
            // Every non-IAP instance must be dated today. None may be one kept from before the
            // jump; Intersect compares them with Linq's default equality.
            Assert.All(shop.GetNonIAPInstances(), i => Assert.Equal(cafe.Get<TimeManager>().GetLocalisedTime().Date, i.DayCreated.Date));
            Assert.Empty(shop.GetNonIAPInstances().Intersect(yesterdays));
            Assert.Empty(cafe.Errors);
        }

        [Fact]
        public void RealMoneyPurchaseFailsUnpaidAndUnconfirmedAndGivesNothing()
        {
            InventoryManager inventory = cafe.Get<InventoryManager>();
            // Nullable, so the test can tell "no failure raised yet" from any IAPErrors value.
            IAPErrors? failure = null;
            IAPFailedEventHandler onFailed = (sender, e) => failure = e.IAPError;
            // The handler stays subscribed through both purchase attempts and is removed in the
            // finally block below.
            cafe.Get<ShopManager>().OnIAPPurchaseFailed += onFailed;
            long hc = inventory.GetCurrency(Currency.HC);
            // Backend balance snapshot, used later to show that a refused confirmation leaves it
            // unchanged.
            int backendHc = cafe.BackendHC();

            // The store answers unpaid: the purchase fails and nothing is given.
            OpenShopCard(c => c.ShopPackData.ID == "PACK_HC_SMALL");
            // Two taps on the buy button, select and confirm, then 30 frames before the failure is
            // read.
            cafe.Run("tap " + BuyButton, "tap " + BuyButton, "frames 30");
            Assert.Equal(IAPErrors.PurchaseDeclined, failure);
            // A declined store payment raises the failure event but no error dialog, unlike the
            // backend refusal below.
            Assert.False(Cafe.Shown(Dialogs + "ModalErrorDialoguePanel"));
            Assert.Equal(hc, inventory.GetCurrency(Currency.HC));
            Assert.False(inventory.HasPlayerPaid());
            Assert.False(cafe.Get<CatCafe.Injection.GlobalSettings>().FreePurchases);

            // Paid in the store, the backend still refuses to confirm it: the failure dialog, and nothing is given.
            failure = null;
            // The hook's lambda approves every product. It is reset to null in finally, so later
            // tests see the store as before.
            LocalStore.ApprovePurchase = p => true;
            try
            {
                cafe.Run("tap " + BuyButton, "tap " + BuyButton);
                // RunUntil keeps the game running until the failure handler has recorded
                // something, however many frames that takes.
                cafe.RunUntil(() => failure != null);
            }
            finally
            {
                LocalStore.ApprovePurchase = null;
                cafe.Get<ShopManager>().OnIAPPurchaseFailed -= onFailed;
            }
            // UnknownError, not PurchaseDeclined, marks a store payment whose confirmation then
            // failed.
            Assert.Equal(IAPErrors.UnknownError, failure);
            Assert.True(Cafe.Shown(Dialogs + "ModalErrorDialoguePanel"));
            // Compared with the localised SHOP_ERROR_TITLE string, so the check holds in any
            // language.
            Assert.Equal(cafe.Get<LocalizationManager>().GetString("SHOP_ERROR_TITLE"), Cafe.Text(Dialogs + "ModalErrorDialoguePanel/Title"));
            Assert.Equal(hc, inventory.GetCurrency(Currency.HC));
            Assert.Equal(backendHc, cafe.BackendHC());
            Assert.False(inventory.HasPlayerPaid());
            cafe.Run("tap " + Dialogs + "ModalErrorDialoguePanel/DismissButton", "frames 20");
            Assert.Empty(cafe.Errors);
        }

        [Fact]
        public void FromLevelFiveATieredOfferShowsWithItsCountdown()
        {
            // The helper adds XP only while the player is below level 5, so it does nothing
            // further when the level is already reached.
            ReachLevel(5);
            // Clears earlier offers, so the first tier, PACK_TIERED_1, is the one offered.
            ResetTieredOffers();

            ShopCard card = OpenShopCard(c => c.ShopPackData.PackType == ShopPackType.TieredIAP);

            // Tiered packs are shown with the complex card type.
            Assert.IsType<ShopCardComplex>(card);
            Assert.Equal("PACK_TIERED_1", card.ShopPackData.ID);
            TimedShopPackInstance offer = cafe.Get<ShopManager>().GetTimedShopPackInstanceForShopPack(card.ShopPackData);
            Assert.Equal(0, offer.AmountPurchased);
            // The countdown text on the card's row must be filled in, not empty.
            Assert.NotEqual("", card.GetComponentInParent<ShopRow>().transform.Find("Countdown/CountdownText").GetComponent<Text>().text);
            Assert.Empty(cafe.Errors);
        }

        [Fact]
        public void AnExpiredTieredOfferIsRemovedAndTheSameOfferIsNotMadeAgainNext()
        {
            ReachLevel(5);
            ResetTieredOffers();
            TimeManager clock = cafe.Get<TimeManager>();
            // Right after the reset, exactly one tiered offer, the first, is active.
            Assert.Equal(new[] { "PACK_TIERED_1" }, TieredOffers());

            // Within its day the offer stays; after it, it is gone.
            clock.CheatTime(TimeSpan.FromHours(23));
            Assert.Equal(new[] { "PACK_TIERED_1" }, TieredOffers());
            // 23 hours then 2 more makes 25 hours in all, past the offer's day. It must be gone
            // both from the active list and from the saved timed-pack list.
            clock.CheatTime(TimeSpan.FromHours(2));
            Assert.Empty(TieredOffers());
            Assert.Empty(cafe.Get<WorldManager>().WorldInstance.TimedShopPackDB.Items);

            // When the gap has passed, the only offer of the tier was the last one, so none is made.
            clock.CheatTime(cafe.Get<DataManager>().MiscConfigDB.Items[0].TieredIAPTimeSpan);
            Assert.Empty(TieredOffers());
            // The last offered ID still names the first tier after the gap.
            Assert.Equal("PACK_TIERED_1", cafe.Get<InventoryManager>().GetLastIAPID());
        }

        [Fact]
        public void JoiningTheClubFromTheShopFailsUnpaidAndLeavesANonMember()
        {
            FCMManager club = cafe.Get<FCMManager>();
            // Clears any membership earlier tests gave, so the shop shows the non-member area
            // (MemberNOPE).
            club.WipeFCM();
            string failedPack = null;
            IAPFailedEventHandler onFailed = (sender, e) => failedPack = e.PackID;
            cafe.Get<ShopManager>().OnIAPPurchaseFailed += onFailed;
            try
            {
                CloseShop();
                // One Run call opens the shop and taps the non-member area's backing, which must
                // bring up the membership panel.
                cafe.Run("tap " + ShopButton, "frames 40", "tap Canvas/ShopUI/Viewport/Content/FCMShopArea/MemberNOPE/Backing", "frames 30");
                Assert.True(cafe.Get<FuristasClubMembershipPanel>().gameObject.activeInHierarchy);
                Assert.True(Shown(cafe.Get<FuristasClubMembershipPanel>(), "Container/Buttons/BuySubscription"));

                cafe.Run("tap Canvas/FuristasClubMembershipPanel/Container/Buttons/BuySubscription");
                // Waits until the failure handler has recorded a pack ID.
                cafe.RunUntil(() => failedPack != null);
            }
            finally
            {
                cafe.Get<ShopManager>().OnIAPPurchaseFailed -= onFailed;
            }
            // The club purchase fails under the FCMSubscription pack ID.
            Assert.Equal("FCMSubscription", failedPack);
            Assert.False(club.IsPlayerFCM());
            Assert.Equal(FCMState.NonMember, club.GetCurrentFCMState());
            Assert.Empty(cafe.Errors);
        }

        [Fact]
        public void ClubMemberClaimsTheDaysBonusFromTheShopOncePerDay()
        {
            FCMManager club = cafe.Get<FCMManager>();
            InventoryManager inventory = cafe.Get<InventoryManager>();
            club.WipeFCM();
            // Thirty days of membership make the player a member whose daily claim is open.
            club.AppendDaysToFCM(30);
            CloseShop();
            cafe.Run("tap " + ShopButton, "frames 40");
            const string area = "Canvas/ShopUI/Viewport/Content/FCMShopArea/MemberYES/";
            Assert.True(club.DailyCurrencyIsAvailable());
            // The first reward label shows 10, matched below by the gem gain. The 50 coins gained
            // have no label checked.
            Assert.Equal("10", Cafe.Text(area + "ClaimArea/Rewards/Reward1/Quantity"));
            // The cover over the claim button is off while a claim is open and on once claimed.
            Assert.False(EngineHost.FindPath(area + "ClaimButton/Cover").activeSelf);
            long hc = inventory.GetCurrency(Currency.HC), sc = inventory.GetCurrency(Currency.SC);

            // 200 frames let the claim finish before the state is read.
            cafe.Run("tap " + area + "ClaimButton", "frames 200");

            Assert.False(club.DailyCurrencyIsAvailable());
            Assert.True(EngineHost.FindPath(area + "ClaimButton/Cover").activeSelf);
            Assert.Equal(hc + 10, inventory.GetCurrency(Currency.HC));
            Assert.Equal(sc + 50, inventory.GetCurrency(Currency.SC));
            // A day later, and 5 frames on, the claim must be open again with the cover off.
            cafe.Get<TimeManager>().CheatTime(TimeSpan.FromDays(1));
            cafe.Run("frames 5");
            Assert.True(club.DailyCurrencyIsAvailable());
            Assert.False(EngineHost.FindPath(area + "ClaimButton/Cover").activeSelf);
            Assert.Empty(cafe.Errors);
        }

        [Fact]
        public void AnEndedMembershipPaysTheUnclaimedDaysAwaitsRenewalForADayThenEnds()
        {
            FCMManager club = cafe.Get<FCMManager>();
            InventoryManager inventory = cafe.Get<InventoryManager>();
            TimeManager clock = cafe.Get<TimeManager>();
            club.WipeFCM();
            // Grants of 2 and then 1 day add up to the 3 days checked next.
            club.AppendDaysToFCM(2);
            club.AppendDaysToFCM(1);
            Assert.Equal(3, club.GetPortionalDaysOfMembershipRemaining());

            // Three days on, the membership has run out. The unclaimed rewards and the wallet are
            // read before the frames in which the payout happens.
            clock.CheatTime(TimeSpan.FromDays(3));
            long unclaimedHC = club.GetUnclaimedCurrencyRewards()[0].Quantity;
            long hc = inventory.GetCurrency(Currency.HC);
            cafe.Run("frames 5");

            Assert.False(club.IsPlayerFCM());
            // At least 30 gems: 3 days at the 10 a day seen in the daily bonus test.
            Assert.True(unclaimedHC >= 30);
            Assert.Equal(hc + unclaimedHC, inventory.GetCurrency(Currency.HC));
            Assert.Equal(FCMState.AwaitingRenewal, club.GetCurrentFCMState());
            Assert.True(cafe.Get<FuristasClubMembershipPanel>().gameObject.activeInHierarchy);
            Assert.True(Shown(cafe.Get<FuristasClubMembershipPanel>(), "Container/Buttons/Renew"));

            // The renewal window plus one hour passes. The state must then be NonMember, and the
            // panel must offer a fresh subscription.
            clock.CheatTime(TimeSpan.FromHours(club.HoursOfFCMRenewal + 1));
            cafe.Run("frames 5");
            Assert.Equal(FCMState.NonMember, club.GetCurrentFCMState());
            Assert.True(Shown(cafe.Get<FuristasClubMembershipPanel>(), "Container/Buttons/BuySubscription"));
        }

        [Fact]
        public void HardCurrencyGainedAndSpentIsMirroredOnTheBackend()
        {
            InventoryManager inventory = cafe.Get<InventoryManager>();
            // No frames run between a change and its check, so ModifyCurrency must update the
            // backend balance within the same call.
            int backend = cafe.BackendHC();
            long hc = inventory.GetCurrency(Currency.HC);

            inventory.ModifyCurrency(Currency.HC, 50);
            Assert.Equal(backend + 50, cafe.BackendHC());
            inventory.ModifyCurrency(Currency.HC, -20);
            // +50 then -20 leaves both backend and wallet 30 above where they started.
            Assert.Equal(backend + 30, cafe.BackendHC());

            Assert.Equal(hc + 30, inventory.GetCurrency(Currency.HC));
            // A gem change must leave LastHCTransaction set.
            Assert.NotEqual(0, cafe.Get<WorldManager>().GetInventory().LastHCTransaction);
        }

        [Fact]
        public void HardCurrencySpendBeyondTheWalletIsRefusedAndLeavesTheBackendAlone()
        {
            InventoryManager inventory = cafe.Get<InventoryManager>();
            // A wallet of 10 while the backend holds at least 100.
            inventory.ModifyCurrency(Currency.HC, 100);
            int backend = cafe.BackendHC();
            cafe.Get<WorldManager>().GetInventory().HC = 10;

            // Spending 20 from a wallet of 10 must return an unsuccessful receipt, with both
            // balances unchanged.
            TransactionReceiptInstance receipt = inventory.ModifyCurrency(Currency.HC, -20);

            Assert.False(receipt.TransactionSuccessful);
            Assert.Equal(10, inventory.GetCurrency(Currency.HC));
            Assert.Equal(backend, cafe.BackendHC());
        }

        [Fact]
        public void EnoughXPLevelsThePlayerUpGivesTheLevelsCoinsAndShowsTheLevelUpDialog()
        {
            // Dismissed first, so a dialog left from before cannot satisfy the RunUntil below.
            cafe.DismissDialogs();
            InventoryManager inventory = cafe.Get<InventoryManager>();
            int level = (int)inventory.GetPlayerLevel();
            long coins = inventory.GetCurrency(Currency.SC);

            // Adds exactly the XP still missing: the next level's requirement minus the XP held,
            // e.g. 100 required and 40 held adds 60.
            inventory.ModifyCurrency(Currency.XP, inventory.GetXPRequiredForNextLevel() - cafe.Get<WorldManager>().GetInventory().XP);
            cafe.RunUntil(() => Cafe.Shown(Dialogs + "ModalLevelUpDialoguePanel"));

            Assert.Equal(level + 1, (int)inventory.GetPlayerLevel());
            // Coins must rise by the new level's reward, as parsed by RewardCoins.
            Assert.Equal(coins + RewardCoins(level + 1), inventory.GetCurrency(Currency.SC));
            Assert.True(Cafe.Shown(Dialogs + "ModalLevelUpDialoguePanel"));
            // The level label must end with a space and the new level number.
            Assert.EndsWith(" " + (level + 1), Cafe.Text(Dialogs + "ModalLevelUpDialoguePanel/Container/Level"));
            Assert.Empty(cafe.Errors);
            cafe.DismissDialogs();
        }

        [Fact]
        public void XPForTwoLevelsGivesBothLevelUpsInTurnAndKeepsTheRest()
        {
            cafe.DismissDialogs();
            InventoryManager inventory = cafe.Get<InventoryManager>();
            InventoryInstance wallet = cafe.Get<WorldManager>().GetInventory();
            int level = (int)inventory.GetPlayerLevel();
            // first is the XP still missing for level+1. second is the table's XPRequired for
            // level+2, looked up with the level number as a string ID.
            long first = inventory.GetXPRequiredForNextLevel() - wallet.XP;
            long second = cafe.Get<DataManager>().PlayerLevelDB.GetByID((level + 2).ToString()).XPRequired;

            // Crosses both thresholds with 3 left over. For example, missing 60 for one level and
            // needing 200 for the next adds 263, ending two levels up with XP 3.
            inventory.ModifyCurrency(Currency.XP, first + second + 3);
            cafe.RunUntil(() => Cafe.Shown(Dialogs + "ModalLevelUpDialoguePanel"));

            Assert.Equal(level + 2, wallet.Level);
            Assert.Equal(3, wallet.XP);
            // The level-up dialogs come one at a time: the first shows level+1, and dismissing it
            // brings the second with level+2.
            Assert.EndsWith(" " + (level + 1), Cafe.Text(Dialogs + "ModalLevelUpDialoguePanel/Container/Level"));
            cafe.Run("tap " + Dialogs + "ModalLevelUpDialoguePanel/DismissButton", "frames 60");
            cafe.RunUntil(() => Cafe.Shown(Dialogs + "ModalLevelUpDialoguePanel"));
            Assert.EndsWith(" " + (level + 2), Cafe.Text(Dialogs + "ModalLevelUpDialoguePanel/Container/Level"));
            cafe.DismissDialogs();
        }

        [Fact]
        public void ACardTappedAgainWhileItsDetailClosesOpensTheDetailInItsPlace()
        {
            // Any card will do; c => true takes the first one in the shop.
            ShopCard card = OpenShopCard(c => true);
            ShopCardInformationCard detail = cafe.Get<ShopCardInformationUI>().ShopCardInformationCard;
            Vector3 place = detail.transform.position;
            // A card shows one of three background objects, depending on its layout. The one shown
            // is used as the tap target.
            string background = new[] { "NormalBackground", "SpecialBackground", "WideBackground" }.First(b => Cafe.Shown(Cafe.PathOf(card) + "/" + b));

            // Closed, and the card tapped again while the detail still shrinks back onto it.
            cafe.Run("tap Canvas/ShopCardInformationUI/ShopCardInformationCard/SizeAndScale/FauxCloseButton", "frames 3",
                "tap " + Cafe.PathOf(card) + "/" + background, "frames 40");

            // The detail must be bound to the same card again and be back at the position recorded
            // before it was closed.
            Assert.Same(card, cafe.Get<ShopCardInformationUI>().StaticCard);
            Assert.Equal(place, detail.transform.position);
            Assert.Empty(cafe.Errors);
            CloseShop();
        }

        [Fact]
        public void TappingACurrencyShowsItsTooltipAndTappingAgainOrTheBackingHidesIt()
        {
            CurrencyTooltip tooltip = cafe.Get<CurrencyTooltip>();
            // The tooltip may still be open from an earlier test. The HC icon toggles it, so one
            // tap closes it and the next opens it fresh.
            if (tooltip.gameObject.activeSelf)
            {
                cafe.Run("tap " + StatusPanel + "/HC/HCImage", "frames 30");
            }

            cafe.Run("tap " + StatusPanel + "/HC/HCImage", "frames 30");

            Assert.True(tooltip.gameObject.activeInHierarchy);
            Assert.Equal(Currency.HC, tooltip.CurrentCurrency);
            Assert.Equal(cafe.Get<LocalizationManager>().GetString("HC"), tooltip.Title.text);
            cafe.Run("tap " + StatusPanel + "/HC/HCImage", "frames 30");
            Assert.False(tooltip.gameObject.activeInHierarchy);

            // Each other currency's icon shows its own; the backing behind them closes it.
            foreach (Currency currency in new[] { Currency.SC, Currency.Hearts, Currency.Tokens, Currency.XP })
            {
                // XP uses the level icon. The others follow the Name/NameImage pattern, e.g. SC
                // gives /SC/SCImage.
                string icon = currency == Currency.XP ? "/LevelIcon" : "/" + currency + "/" + currency + "Image";
                cafe.Run("tap " + StatusPanel + icon, "frames 30");
                Assert.True(tooltip.gameObject.activeInHierarchy);
                Assert.Equal(currency, tooltip.CurrentCurrency);
                // XP's lists the next level's rewards: the fish and the tokens (or expansion) with their images, loaded a frame
                // later, and the new cat, whose image is there at once.
                Assert.True(currency != Currency.XP || tooltip.RewardImages.All(image => image.sprite != null) && tooltip.RewardText2.text != ""
                    && tooltip.RewardText3.text == cafe.Get<LocalizationManager>().GetString("GENERIC_CAT_UNLOCKED"));
                // Tapping the backing must close the tooltip and hide the backing's container as
                // well.
                cafe.Run("tap Canvas/CloseAllTooltipsContainer/Backing", "frames 30");
                Assert.False(tooltip.gameObject.activeInHierarchy);
                Assert.False(Cafe.Shown("Canvas/CloseAllTooltipsContainer"));
            }
            Assert.Empty(cafe.Errors);
        }

        /// <summary>The shop opened and the first card of a kind tapped, as the player's tap would; the detail card shows.</summary>
        ShopCard OpenShopCard(Func<ShopCard, bool> which)
        {
            CloseShop();
            cafe.Run("tap " + ShopButton, "frames 40");
            // First throws if no card matches, so a test fails here when the day's shop has no
            // card of the asked kind.
            ShopCard card = cafe.Get<ShopUI>().GetComponentsInChildren<ShopCard>().First(which);
            string background = new[] { "NormalBackground", "SpecialBackground", "WideBackground" }.First(b => Cafe.Shown(Cafe.PathOf(card) + "/" + b));
            cafe.Run("tap " + Cafe.PathOf(card) + "/" + background, "frames 40");
            // Checks that the tap bound the detail card to the chosen card before it is returned.
            Assert.Same(card, cafe.Get<ShopCardInformationUI>().StaticCard);
            return card;
        }

        /// <summary>The first cat and the Bengal that level 3 brings adopted as a player does them, and the next day's shop.</summary>
        void TwoCatsAndANewDay()
        {
            cafe.AdoptFirstCat(60);
            ReachLevel(3);
            // CAT_002 is levelled up through its details only while still at level 0, so the
            // helper can run more than once in the shared café.
            if (cafe.Get<WorldManager>().GetCatForItemID("CAT_002").Level == 0)
            {
                CatTests.OpenDetails(cafe, "CAT_002");
                cafe.Run("tap " + CatTests.LevelUpSection + "/LevelUpButton", "frames 120");
            }
            // Menu selections left by the cat details are cleared before the clock is moved.
            cafe.Get<MenuManager>().DeselectAllButtons();
            // A day on, and GameStarted makes the next day's shop rotation.
            cafe.Get<TimeManager>().CheatTime(TimeSpan.FromDays(1));
            cafe.Get<ShopManager>().GameStarted();
            cafe.Run("frames 40");
        }

        /// <summary>Gives the XP to reach the level, if the player is below it, and puts away the level-up dialogs.</summary>
        void ReachLevel(int level)
        {
            InventoryManager inventory = cafe.Get<InventoryManager>();
            // Each pass adds exactly the XP missing for the next level, climbing one level at a
            // time. At or above the target, it adds nothing.
            while (inventory.GetPlayerLevel() < level)
            {
                inventory.ModifyCurrency(Currency.XP, inventory.GetXPRequiredForNextLevel() - cafe.Get<WorldManager>().GetInventory().XP);
            }
            // Frames run before dismissing, so every level-up dialog the XP brought has appeared
            // and is put away.
            cafe.Run("frames 60");
            cafe.DismissDialogs();
        }

        /// <summary>No tiered offer made yet, as for a player who has just reached the level.</summary>
        void ResetTieredOffers()
        {
            WorldManager world = cafe.Get<WorldManager>();
            world.RemoveAllTimedShopPacks();
            // MinValue as the last start time and an empty last ID leave no tiered offer recorded
            // as started or made.
            world.SetLastTieredIAPStartTime(DateTime.MinValue);
            cafe.Get<InventoryManager>().SetLastIAPID(string.Empty);
        }

        string[] TieredOffers()
        {
            DataManager data = cafe.Get<DataManager>();
            // Keeps only the active IAP pack IDs whose row in the shop pack table is of the
            // TieredIAP type.
            return cafe.Get<ShopManager>().GetActiveAndAvailableIAPPacks().Where(id => data.ShopPackDB.GetByID(id).PackType == ShopPackType.TieredIAP).ToArray();
        }

        long RewardCoins(int level)
        {
            // Takes the first reward row for the level, whose Level field is compared as a string.
            string reward = cafe.Get<DataManager>().PlayerLevelUpRewardsDB.Items.First(r => r.Level == level.ToString()).Reward1;
            // Parses the text after the first ':'. With no colon, IndexOf gives -1 and the whole
            // string is parsed.
            return long.Parse(reward.Substring(reward.IndexOf(':') + 1));
        }

        static bool Shown(Component root, string path)
        {
            // transform.Find returns null for a missing path, so a wrong path fails with a
            // NullReferenceException rather than returning false.
            return root.transform.Find(path).gameObject.activeInHierarchy;
        }

        /// <summary>Closes the club panel, the detail card and the shop, where they are open.</summary>
        void CloseShop()
        {
            // The club panel is hidden through its controller, and only when it is active.
            if (cafe.Get<FuristasClubMembershipPanel>().gameObject.activeSelf)
            {
                cafe.Get<CatCafe.UIControllers.FuristasClubMemberController>().HideMenu();
            }
            // The detail card is hidden unconditionally. The 40 frames let closing finish before
            // the shop's state is read.
            cafe.Get<ShopCardInformationUI>().Hide();
            cafe.Run("frames 40");
            // The shop button toggles, so it is tapped only while the shop is open.
            if (cafe.Get<ShopUI>().gameObject.activeInHierarchy)
            {
                cafe.Run("tap " + ShopButton, "frames 40");
            }
        }
    }

    /// <summary>Hard currency kept on the backend, for a new player, in a café of its own: the backend's hard currency starts from the new save's wallet.</summary>
    public class NewPlayerHardCurrencyTests : IClassFixture<Cafe>
    {
        readonly Cafe cafe;

        public NewPlayerHardCurrencyTests(Cafe cafe)
        {
            this.cafe = cafe;
        }

        [Fact]
        public void ANewPlayersFirstHardCurrencySpendAndGainAreTakenByTheBackendToTheWalletsBalance()
        {
            InventoryManager inventory = cafe.Get<InventoryManager>();
            // A new save must already have LastHCTransaction set.
            Assert.NotEqual(0, cafe.Get<WorldManager>().GetInventory().LastHCTransaction);

            inventory.ModifyCurrency(Currency.HC, -20);
            // After the first spend, the backend must equal the wallet itself, not just have moved
            // by the same amount.
            Assert.Equal(inventory.GetCurrency(Currency.HC), cafe.BackendHC());
            inventory.ModifyCurrency(Currency.HC, 50);
            cafe.Run("frames 120");
            Assert.Equal(inventory.GetCurrency(Currency.HC), cafe.BackendHC());
            // After 120 frames, the status panel shows the backend balance formatted with "n0",
            // with group separators and no decimals, e.g. 1234 as 1,234 in an English culture.
            Assert.Equal(cafe.BackendHC().ToString("n0"), Cafe.Text(ShopAndCurrencyTests.StatusPanel + "/HC/HCText"));
            cafe.NoErrors();
        }
    }

    /// <summary>The last level of the table, in a café of its own, as the rest of the XP tests need a level above theirs.</summary>
    public class LastLevelTests : IClassFixture<Cafe>
    {
        readonly Cafe cafe;

        public LastLevelTests(Cafe cafe)
        {
            this.cafe = cafe;
        }

        [Fact]
        public void XPPastTheLastLevelLevelsThePlayerUpToItAndTheRestAddsNoLevel()
        {
            InventoryManager inventory = cafe.Get<InventoryManager>();
            // The row count of the level table is taken as the last level.
            int last = cafe.Get<DataManager>().PlayerLevelDB.Items.Count();
            // The fixture's own ReachLevel, not the private helper of the shop tests.
            cafe.ReachLevel(last - 1);

            // Five XP more than the last level needs. The level must stop at the last one, with no
            // further level-up.
            inventory.ModifyCurrency(Currency.XP, inventory.GetXPRequiredForNextLevel() - cafe.Get<WorldManager>().GetInventory().XP + 5);
            cafe.RunUntil(() => Cafe.Shown(ShopAndCurrencyTests.Dialogs + "ModalLevelUpDialoguePanel"));

            Assert.EndsWith(" " + last, Cafe.Text(ShopAndCurrencyTests.Dialogs + "ModalLevelUpDialoguePanel/Container/Level"));
            Assert.Equal(last, inventory.GetPlayerLevel());
            cafe.DismissDialogs();
            cafe.NoErrors();
        }
    }
}
