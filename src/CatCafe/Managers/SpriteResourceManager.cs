/*
 * Turns icon keys, currencies, shop tiers and database IDs into Unity sprites or sprite names for
 * the UI. Most lookups go through a fixed table from IconSpriteType to SpriteStorage entries. Each
 * entry loads its sprite on first read, either from a standalone Resources path or by name from a
 * SpriteAtlas, and keeps it once found. LoadSpriteFromEnum and LoadSpriteFromBundle never return
 * null; they log and substitute a placeholder instead. The methods that call Resources.Load
 * directly can return null. The constructor's DataManager and IGEventManager are consulted only
 * for ID-based lookups and for the active event's image name.
 */
using System.Collections.Generic;
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.UI;
using UnityEngine;

#pragma warning disable 618

namespace CatCafe.Managers
{
	/// <summary>
	/// Each instance owns its own SpriteToAtlas table, so sprites cached in its entries are reused
	/// only through this same instance; atlases, by contrast, are shared across instances through
	/// SpriteStorage's static cache.
	/// </summary>
	public class SpriteResourceManager
	{
        /// <summary>
        /// Links currencies to icon keys in SpriteToAtlas; EventCurrency is absent, so a lookup for
        /// it needs TryGetValue rather than the indexer.
        /// </summary>
        private readonly IDictionary<Currency, IconSpriteType> CurrencyToSpriteType = new Dictionary<Currency, IconSpriteType>
        {
            { Currency.RealCurrency, IconSpriteType.XP },
            { Currency.Hearts,       IconSpriteType.Hearts },
            { Currency.Tokens,       IconSpriteType.Tokens },
            { Currency.HC,           IconSpriteType.HC },
            { Currency.KittenCurrency,IconSpriteType.KittenCurrency },
            { Currency.SC,           IconSpriteType.SC },
            { Currency.XP,           IconSpriteType.XP },
        };

        /// <summary>
        /// Six shop icon keys per currency, indexed by tier 0 to 5; only SC, Tokens and HC appear,
        /// and GetShopSpriteForCurrencyAndTier relies on both the currency and the tier being
        /// present.
        /// </summary>
        private readonly IDictionary<Currency, List<IconSpriteType>> CurrencyToTieredShopSpriteType = new Dictionary<Currency, List<IconSpriteType>>
        {
            {
                Currency.SC, new List<IconSpriteType>() {
                    IconSpriteType.ShopFish0,
                    IconSpriteType.ShopFish1,
                    IconSpriteType.ShopFish2,
                    IconSpriteType.ShopFish3,
                    IconSpriteType.ShopFish4,
                    IconSpriteType.ShopFish5
                }
            },
            {
                Currency.Tokens, new List<IconSpriteType>() {
                    IconSpriteType.ShopTokens0,
                    IconSpriteType.ShopTokens1,
                    IconSpriteType.ShopTokens2,
                    IconSpriteType.ShopTokens3,
                    IconSpriteType.ShopTokens4,
                    IconSpriteType.ShopTokens5
                }
            },
            {
                Currency.HC, new List<IconSpriteType>() {
                    IconSpriteType.ShopHC0,
                    IconSpriteType.ShopHC1,
                    IconSpriteType.ShopHC2,
                    IconSpriteType.ShopHC3,
                    IconSpriteType.ShopHC4,
                    IconSpriteType.ShopHC5,
                }
            },

        };

        /// <summary>
        /// Every key maps to its own SpriteStorage: the one-argument form loads a standalone sprite
        /// at that Resources path, and the two-argument form fetches the named sprite from the
        /// atlas at that path. Entries that share a path and name, such as the Back_Icon
        /// highlights, are still separate objects, so each loads and caches its own reference while
        /// the atlas itself is loaded once.
        /// </summary>
        private readonly IDictionary<IconSpriteType, SpriteStorage> SpriteToAtlas = new Dictionary<IconSpriteType, SpriteStorage>
        {
            // These are icons for the Thought Bubble above the Cat
            { IconSpriteType.Attention,        new SpriteStorage("Sprites/ThoughtBubbles/AttentionIcon")},
		    { IconSpriteType.ThoughtBubble1,   new SpriteStorage("Sprites/ThoughtBubbles/ThoughtBubble_1")},
		    { IconSpriteType.ThoughtBubble2,   new SpriteStorage("Sprites/ThoughtBubbles/ThoughtBubble_2")},
		    { IconSpriteType.ThoughtBubble3,   new SpriteStorage("Sprites/ThoughtBubbles/ThoughtBubble_3")},
		    { IconSpriteType.Ready,            new SpriteStorage("Sprites/Dev/ReadyIcon")},
            { IconSpriteType.XIcon,            new SpriteStorage("Sprites/Dev/XIcon")},
            
            // These are Icons for the Currencies
            
            { IconSpriteType.KittenCurrency,        new SpriteStorage("Sprites/Dev/Icons/paw")},
            
            { IconSpriteType.HC,                new SpriteStorage("Sprites/Currencies", "KittyKash")},
            { IconSpriteType.SC,                new SpriteStorage("Sprites/Currencies", "FishCoin")},
            { IconSpriteType.Tokens,            new SpriteStorage("Sprites/Currencies", "Token")},
            { IconSpriteType.Hearts,            new SpriteStorage("Sprites/Currencies", "Heart")},
            { IconSpriteType.XP,                new SpriteStorage("Sprites/Currencies", "LevelStar")},
            
            // These are icons for the HUD/Inventory
            { IconSpriteType.HeartHUD,          new SpriteStorage("Sprites/Currencies", "HeartHUD")},
            { IconSpriteType.BonusHeart,        new SpriteStorage("Sprites/Currencies", "HeartOrange")},
            { IconSpriteType.NoteCard,          new SpriteStorage("Sprites/Currencies", "Harvest_Card")},
            { IconSpriteType.NoteCardFG,        new SpriteStorage("Sprites/Currencies", "Harvest_CardFG")},
            { IconSpriteType.EventCurrencyIcon, new SpriteStorage("Sprites/Currencies", "EventCurrency")},
            
            // delivery queue icons
            { IconSpriteType.DeliveryStartOpening, new SpriteStorage("Sprites/HUD/MainHUD", "Basket_Icon_Empty")},
            { IconSpriteType.DeliveryReady, new SpriteStorage("Sprites/HUD/MainHUD", "Basket_Icon_Max")},
            { IconSpriteType.DeliveryQueueEmpty, new SpriteStorage("Sprites/HUD/MainHUD", "Basket_Icon")},
            
            { IconSpriteType.DeliveryStartOpeningHighlighted, new SpriteStorage("Sprites/HUD/MainHUD", "Back_Icon")},
            { IconSpriteType.DeliveryQueueFullHighlighted, new SpriteStorage("Sprites/HUD/MainHUD", "Back_Icon")},
            { IconSpriteType.DeliveryQueueEmptyHighlighted, new SpriteStorage("Sprites/HUD/MainHUD", "Back_Icon")},

            // kitten event icons
            
            { IconSpriteType.KittenEventActive, new SpriteStorage("Sprites/HUD/MainHUD", "KittenFace_Active")},
            { IconSpriteType.KittenEventNormal, new SpriteStorage("Sprites/HUD/MainHUD", "KittenFace_Default")},
            
            // cat inventory icons
            
            { IconSpriteType.CatInventoryNormal, new SpriteStorage("Sprites/HUD/MainHUD", "Cat_Icon")},
            { IconSpriteType.CatInventoryAlert, new SpriteStorage("Sprites/HUD/MainHUD", "Cat_Icon_New")},
            
            { IconSpriteType.CatInventoryNormalHighlighted, new SpriteStorage("Sprites/HUD/MainHUD", "Back_Icon")},
            { IconSpriteType.CatInventoryAlertHighlighted, new SpriteStorage("Sprites/HUD/MainHUD", "Back_Icon")},
            
            // to-do list icons
            
            { IconSpriteType.ToDoIconNormal, new SpriteStorage("Sprites/HUD/MainHUD", "Goal_Icon")},
            { IconSpriteType.ToDoIconAlert, new SpriteStorage("Sprites/HUD/MainHUD", "Goal_Icon_New")},
            
            { IconSpriteType.ToDoIconNormalHighlighted, new SpriteStorage("Sprites/HUD/MainHUD", "Back_Icon")},
            { IconSpriteType.ToDoIconAlertHighlighted, new SpriteStorage("Sprites/HUD/MainHUD", "Back_Icon")},
            
            // shop icons
            
            { IconSpriteType.ShopIconNormal, new SpriteStorage("Sprites/HUD/MainHUD", "Shop_Icon")},
            { IconSpriteType.ShopIconAlert, new SpriteStorage("Sprites/HUD/MainHUD", "Shop_Icon_New")},
            
            { IconSpriteType.ShopIconNormalHighlighted, new SpriteStorage("Sprites/HUD/MainHUD", "Back_Icon")},
            { IconSpriteType.ShopIconAlertHighlighted, new SpriteStorage("Sprites/HUD/MainHUD", "Back_Icon")},
            
            // furniture inventory
            
            { IconSpriteType.FurnitureInventoryIn, new SpriteStorage("Sprites/HUD/MainHUD", "Furniture_Icon_In")},
            
            { IconSpriteType.FurnitureInventory, new SpriteStorage("Sprites/HUD/MainHUD", "Furniture_Icon")},
            { IconSpriteType.FurnitureIcon, new SpriteStorage("Sprites/HUD/MainHUD", "Furniture_Icon")},
            
            { IconSpriteType.BackIcon, new SpriteStorage("Sprites/HUD/MainHUD", "Back_Icon")},
            
            // cat inventory progression
            
            { IconSpriteType.CatInventoryBarFull, new SpriteStorage("Sprites/HUD/CatInventory/Bar_Full")},
            { IconSpriteType.CatInventoryBarGlow, new SpriteStorage("Sprites/HUD/CatInventory/Bar_Full_Upgrade")},
            { IconSpriteType.CatSilhouetteIcon, new SpriteStorage("Sprites/HUD/CatInventory/Cat_Icon")},
            
            // level up screens
            {IconSpriteType.Cactus, new SpriteStorage("Sprites/HUD/LevelUp/Temp_Cactus") },
            { IconSpriteType.CatNew, new SpriteStorage("Sprites/HUD/LevelUp/CatNew") },
            { IconSpriteType.FurnitureNew, new SpriteStorage("Sprites/HUD/LevelUp/FurnitureNew") },

            // delivery screens
            {IconSpriteType.DeliveryBasketCommon, new SpriteStorage("Sprites/HUD/Opening/Basket_Common") },
            {IconSpriteType.DeliveryBasketUncommon, new SpriteStorage("Sprites/HUD/Opening/Basket_Uncommon") },
            {IconSpriteType.DeliveryBasketRare, new SpriteStorage("Sprites/HUD/Opening/Basket_Rare") },
            {IconSpriteType.DeliveryBasketEpic, new SpriteStorage("Sprites/HUD/Opening/Basket_Epic") },
            {IconSpriteType.DeliveryBasketLegendary, new SpriteStorage("Sprites/HUD/Opening/Basket_Legendary") },

            { IconSpriteType.DeliveryBasketCommonFront, new SpriteStorage("Sprites/HUD/Delivery Screen/Basket_Common_Front") },
            { IconSpriteType.DeliveryBasketUncommonFront, new SpriteStorage("Sprites/HUD/Delivery Screen/Basket_Uncommon_Front") },
            { IconSpriteType.DeliveryBasketRareFront, new SpriteStorage("Sprites/HUD/Delivery Screen/Basket_Rare_Front") },
            { IconSpriteType.DeliveryBasketEpicFront, new SpriteStorage("Sprites/HUD/Delivery Screen/Basket_Epic_Front") },
            { IconSpriteType.DeliveryBasketLegendaryFront, new SpriteStorage("Sprites/HUD/Delivery Screen/Basket_Legendary_Front") },

            { IconSpriteType.WoodenCrate, new SpriteStorage("Sprites/Customisations/Decos/Misc","FURN_015") },

            { IconSpriteType.FlutterIcon, new SpriteStorage("Sprites/Shelf/Icon_Flutter")},
            { IconSpriteType.SplashIcon, new SpriteStorage("Sprites/Shelf/Icon_Splash")},
            { IconSpriteType.StarlightIcon, new SpriteStorage("Sprites/Shelf/Icon_Starlight")},

            { IconSpriteType.FlutterBanner, new SpriteStorage("Sprites/Shelf/FeatureArt_Flutter")},
            { IconSpriteType.SplashBanner, new SpriteStorage("Sprites/Shelf/FeatureArt_Splash")},
            { IconSpriteType.StarlightBanner, new SpriteStorage("Sprites/Shelf/FeatureArt_Starlight")},

            { IconSpriteType.Email, new SpriteStorage("Sprites/Shelf/Icon_Email")},
            { IconSpriteType.CatCafeBanner, new SpriteStorage("Sprites/Shelf/FeatureArt_CatCafe")},
            
            // coffee minigame icons
            { IconSpriteType.CoffeeEmpty, new SpriteStorage("Sprites/Minigames/CoffeeMinigame/Cup")},
            { IconSpriteType.CoffeeFull, new SpriteStorage("Sprites/Minigames/CoffeeMinigame/CupFull")},
            { IconSpriteType.CoffeeMGTea, new SpriteStorage("Sprites/Minigames/CoffeeMinigame/Tea")},
            { IconSpriteType.CoffeeMGBeans, new SpriteStorage("Sprites/Minigames/CoffeeMinigame/Coffee")},
            { IconSpriteType.CoffeeMGSugar, new SpriteStorage("Sprites/Minigames/CoffeeMinigame/Sugar")},
            { IconSpriteType.CoffeeMGMilk, new SpriteStorage("Sprites/Minigames/CoffeeMinigame/Milk")},
            { IconSpriteType.SmallTableReward, new SpriteStorage("Sprites/Decos/Tables/FURN_031")},
            { IconSpriteType.IconHelp, new SpriteStorage("Sprites/Goal/Icon_Help")},

            // icon
            { IconSpriteType.Facebook, new SpriteStorage("Sprites/HUD/Settings/Facebook2")},
            { IconSpriteType.Twitter, new SpriteStorage("Sprites/HUD/Settings/Twitter2")},
            { IconSpriteType.BonusFishEvent, new SpriteStorage("Sprites/HUD/WeekendEvents/FishEventIcon")},
            { IconSpriteType.BonusTokenEvent, new SpriteStorage("Sprites/HUD/WeekendEvents/TokenEventIcon")},
            { IconSpriteType.CatnipEvent, new SpriteStorage("Sprites/HUD/WeekendEvents/CatnipEventIcon")},
            { IconSpriteType.MatatabiEvent, new SpriteStorage("Sprites/HUD/WeekendEvents/MatatabiEventIcon")},
            { IconSpriteType.LeavesEvent, new SpriteStorage("Sprites/HUD/WeekendEvents/LeavesEventIcon")},
            {  IconSpriteType.PaperBallEvent, new SpriteStorage("Sprites/HUD/WeekendEvents/PaperEventIcon")},

            // salad minigame
            { IconSpriteType.SaladEggs, new SpriteStorage("Sprites/Minigames/SaladMinigame/Eggs")} ,
            { IconSpriteType.SaladCapsicum, new SpriteStorage("Sprites/Minigames/SaladMinigame/Capsicum")} ,
            { IconSpriteType.SaladTomatoes, new SpriteStorage("Sprites/Minigames/SaladMinigame/Tomatoes")} ,
            { IconSpriteType.SaladVinaigrette, new SpriteStorage("Sprites/Minigames/SaladMinigame/Dressing")} ,

            // sundae minigame
            { IconSpriteType.SundaeCandy, new SpriteStorage("Sprites/Minigames/SundaeMinigame/CandyBowl")} ,
            { IconSpriteType.SundaeWafer, new SpriteStorage("Sprites/Minigames/SundaeMinigame/WaferBowl")} ,
            { IconSpriteType.SundaeCherry, new SpriteStorage("Sprites/Minigames/SundaeMinigame/CherryBowl")} ,
            { IconSpriteType.SundaeChocSauce, new SpriteStorage("Sprites/Minigames/SundaeMinigame/ChocSauce")} ,
            
            // smoothie
            { IconSpriteType.SmoothieKiwiApple, new SpriteStorage("Sprites/Minigames/SmoothieMinigame/KiwiAppleBowl")} ,
            { IconSpriteType.SmoothiePineMango, new SpriteStorage("Sprites/Minigames/SmoothieMinigame/PineMangoBowl")} ,
            { IconSpriteType.SmoothieSpinachAvo, new SpriteStorage("Sprites/Minigames/SmoothieMinigame/SpinachAvoBowl")} ,
            { IconSpriteType.SmoothieBananaBerry, new SpriteStorage("Sprites/Minigames/SmoothieMinigame/BananaBerryBowl")} ,

            { IconSpriteType.ShopFish0, new SpriteStorage("Sprites/Shop/Fish/Fish_01")} ,
            { IconSpriteType.ShopFish1, new SpriteStorage("Sprites/Shop/Fish/Fish_02")} ,
            { IconSpriteType.ShopFish2, new SpriteStorage("Sprites/Shop/Fish/Fish_03")} ,
            { IconSpriteType.ShopFish3, new SpriteStorage("Sprites/Shop/Fish/Fish_04")} ,
            { IconSpriteType.ShopFish4, new SpriteStorage("Sprites/Shop/Fish/Fish_05")} ,
            { IconSpriteType.ShopFish5, new SpriteStorage("Sprites/Shop/Fish/Fish_06")} ,

            { IconSpriteType.ShopTokens0, new SpriteStorage("Sprites/Shop/Tokens/Token_01")} ,
            { IconSpriteType.ShopTokens1, new SpriteStorage("Sprites/Shop/Tokens/Token_02")} ,
            { IconSpriteType.ShopTokens2, new SpriteStorage("Sprites/Shop/Tokens/Token_03")} ,
            { IconSpriteType.ShopTokens3, new SpriteStorage("Sprites/Shop/Tokens/Token_04")} ,
            { IconSpriteType.ShopTokens4, new SpriteStorage("Sprites/Shop/Tokens/Token_05")} ,
            { IconSpriteType.ShopTokens5, new SpriteStorage("Sprites/Shop/Tokens/Token_06")} ,

            { IconSpriteType.ShopHC0, new SpriteStorage("Sprites/Shop/KittyKash/Kittykash_01")} ,
            { IconSpriteType.ShopHC1, new SpriteStorage("Sprites/Shop/KittyKash/Kittykash_02")} ,
            { IconSpriteType.ShopHC2, new SpriteStorage("Sprites/Shop/KittyKash/Kittykash_03")} ,
            { IconSpriteType.ShopHC3, new SpriteStorage("Sprites/Shop/KittyKash/Kittykash_04")} ,
            { IconSpriteType.ShopHC4, new SpriteStorage("Sprites/Shop/KittyKash/Kittykash_05")} ,
            { IconSpriteType.ShopHC5, new SpriteStorage("Sprites/Shop/KittyKash/Kittykash_06")} ,
        };

        /// <summary>
        /// Source of the upgrade-item and furniture records whose resource paths feed
        /// GetSpriteForUpgradeItemID and GetPreviewSpriteForFurnitureID.
        /// </summary>
        private DataManager _dataManager;
        /// <summary>
        /// Queried for whether an event is running and for its image path in
        /// GetSpriteForCurrentlyActiveEvent.
        /// </summary>
        private IGEventManager _igEventManager;

        /// <summary>
        /// Only stores the two managers; no sprite is loaded here, since every SpriteStorage entry
        /// defers loading to its first Sprite read.
        /// </summary>
        public SpriteResourceManager(DataManager dataManager, IGEventManager igEventManager)
        {
            _dataManager = dataManager;
            _igEventManager = igEventManager;
        }

        /// <summary>
        /// Returns the sprite for a key from SpriteToAtlas, or a placeholder when the key has no
        /// entry or its storage yields null. Because a failed SpriteStorage keeps no result, the
        /// same missing sprite is reloaded, logged and replaced with a fresh placeholder on every
        /// call.
        /// </summary>
        public Sprite LoadSpriteFromEnum(IconSpriteType spriteType)
        {
            Sprite result = null;
            SpriteStorage spriteStorage;
            if (SpriteToAtlas.TryGetValue(spriteType, out spriteStorage))
            {
                result = spriteStorage.Sprite;
            }

            // Checked after the lookup so that both an absent key and a key whose asset failed to
            // load reach the same fallback.
            if (result == null)
            {
                Debug.LogFormat("<color=red>Sprite doesn't exist {0}</color>", spriteType);
                // A new 1x1 texture and sprite with an empty Rect and zero pivot are built for
                // each failure, so callers can assign the result without null checks.
                result = Sprite.Create(new Texture2D(1,1),new Rect(),Vector2.zero);
            }

            return result;
        }

        /// <summary>
        /// Loads one named sprite from the atlas at the bundle path, for sprites not listed in
        /// SpriteToAtlas. A new SpriteStorage is made per call, so the sprite reference is not kept
        /// between calls. The atlas is still reused from SpriteStorage's static cache after its
        /// first successful load.
        /// </summary>
        public Sprite LoadSpriteFromBundle(string bundle, string spriteName)
        {
            Sprite result = null;

            // The two-argument constructor puts the storage in atlas mode, so bundle must be the
            // Resources path of a SpriteAtlas rather than of a single sprite.
            SpriteStorage spriteStorage = new SpriteStorage(bundle, spriteName);



            result = spriteStorage.Sprite;

            // Covers a missing atlas, a name absent from it, and a null or empty bundle path,
            // which SpriteStorage skips without loading.
            if (result == null)
            {
                Debug.LogFormat("<color=red>Sprite doesn't exist {0}/{1}</color>", bundle, spriteName);
                result = Sprite.Create(new Texture2D(1, 1), new Rect(), Vector2.zero);
            }

            return result;
        }

        /// <summary>
        /// Plain Resources.Load with no fallback or caching here: a wrong path returns null, unlike
        /// the two methods above.
        /// </summary>
        public Sprite LoadSprite(string spritePath)
        {
            return Resources.Load<Sprite>(spritePath);
        }

        /// <summary>
        /// Returns the sprite name a currency uses inside an atlas, matching the names given in
        /// SpriteToAtlas for the Currencies atlas. For example, Currency.SC gives FishCoin, the
        /// same name the SC entry there loads. EventCurrency instead yields the active event's
        /// image path or a fixed fallback name.
        /// </summary>
        public string GetCurrencySpriteName(Currency currency)
        {
            switch (currency)
			{
				case Currency.EventCurrency:

                    return GetSpriteForCurrentlyActiveEvent();
               case Currency.HC:

				   return "KittyKash";
			    case Currency.Hearts:

				   return "Heart";
                case Currency.SC:

                    return "FishCoin";
                case Currency.Tokens:

                    return "Token";
				case Currency.XP:

                    return "LevelStar";
				// Any currency without its own case, KittenCurrency and RealCurrency among them,
				// is named as a heart.
				default:

                    return "Heart";
			}
        }

        /// <summary>
        /// Sprite counterpart of GetCurrencySpriteName, going through LoadSpriteFromEnum so the
        /// result is never null. Unlike the name version, EventCurrency here always gives the one
        /// EventCurrencyIcon sprite, whatever event is active.
        /// </summary>
        public Sprite GetCurrencySprite(Currency currency)
        {
            switch (currency)
            {
                case Currency.EventCurrency:

                    return LoadSpriteFromEnum(IconSpriteType.EventCurrencyIcon);
                case Currency.HC:

                    return LoadSpriteFromEnum(IconSpriteType.HC);
                case Currency.Hearts:

                    return LoadSpriteFromEnum(IconSpriteType.Hearts);
                case Currency.SC:

                    return LoadSpriteFromEnum(IconSpriteType.SC);
                case Currency.Tokens:

                    return LoadSpriteFromEnum(IconSpriteType.Tokens);
                case Currency.XP:

                    return LoadSpriteFromEnum(IconSpriteType.XP);
                // Unlisted currencies, KittenCurrency among them, get the Hearts icon.
                default:

                    return LoadSpriteFromEnum(IconSpriteType.Hearts);
            }
        }

        /// <summary>
        /// Picks the shop icon for a currency's price tier; for example, Tokens with tier 2 selects
        /// ShopTokens2, which loads Sprites/Shop/Tokens/Token_03. Both indexers throw for unlisted
        /// input: a currency other than SC, Tokens or HC raises KeyNotFoundException, and a tier
        /// below 0 or above 5 raises ArgumentOutOfRangeException.
        /// </summary>
        public Sprite GetShopSpriteForCurrencyAndTier(Currency currency, int tier = 0)
        {
            var iconSpriteType = CurrencyToTieredShopSpriteType[currency][tier];

            // Every tiered key has an entry in SpriteToAtlas, but a missing asset still comes back
            // as the logged placeholder.
            Sprite upsellIcon = LoadSpriteFromEnum(iconSpriteType);


            return upsellIcon;
        }

        /// <summary>
        /// Returns a name or path string, not a sprite: while an event runs it is that event's
        /// EventImagePath, otherwise the fixed catnip item name.
        /// </summary>
        public string GetSpriteForCurrentlyActiveEvent()
        {
            // Read on every call, so the returned name follows whichever event is active at that
            // moment.
            if (_igEventManager.EventIsActive)
            {
                return _igEventManager.ActiveIGEvent.EventImagePath;
            }
			else
			{
                return "EventItem_Catnip";
            }
        }

        /// <summary>
        /// Looks the item up in CatUpgradeItemDB and loads its Path straight from Resources, so the
        /// ID must resolve to a record, and a bad path yields null rather than a placeholder.
        /// </summary>
        public Sprite GetSpriteForUpgradeItemID(string itemID) {
            
            CatUpgradeItemData data = _dataManager.CatUpgradeItemDB.GetByID(itemID);
            string path = data.Path;
            return UnityEngine.Resources.Load<Sprite>(path);
        }
        
        /// <summary>
        /// Same pattern for furniture: the record's PreviewResourcePath is loaded directly, with no
        /// caching and no placeholder.
        /// </summary>
        public Sprite GetPreviewSpriteForFurnitureID(string furnitureID)
        {
            string spritePath = _dataManager.FurnitureDB.GetByID(furnitureID).PreviewResourcePath;
            return Resources.Load<Sprite>(spritePath);
        }

        /// <summary>
        /// Hint sprites live under Sprites/Hints, so a name such as Feed resolves to
        /// Sprites/Hints/Feed; a missing file returns null.
        /// </summary>
        public Sprite GetSpriteForGoalHelpSpriteName(string goalHelpSpriteName)
        {
            var spritePath = $"Sprites/Hints/{goalHelpSpriteName}";
            return Resources.Load<Sprite>(spritePath);
        }

    }
}
