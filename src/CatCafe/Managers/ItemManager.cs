using System;
using System.Collections.Generic;
using System.Linq;
using Runaway.Extensions;
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.UI;		  
using CatCafe.UI.CatInfo;
using CatCafe.UI.CatInventory;
using UnityEngine;
using Zenject;

namespace CatCafe.Managers {
	/// <summary>
	/// Turns reward codes of the form CODE:AMOUNT into item instances, grants them through the
	/// other managers and hands out event tier rewards.
	/// </summary>
	public class ItemManager {
		/// <summary>
		/// Bounds for splitting a rarity reward into chunks. Each chunk is assigned to its own
		/// randomly picked upgrade item.
		/// </summary>
		private const int _minChunkSize = 5;
		private const int _maxChunkSize = 12;
		
		/// <summary>
		/// Keys are the text before an id's last underscore, e.g. "CAT_12" has the prefix "CAT".
		/// "I_UP" itself contains an underscore, so only the last one counts as the split point.
		/// </summary>
		private static readonly Dictionary<string, ItemType> _itemPrefixLookup = new Dictionary<string, ItemType> {
			{ "CAT", ItemType.Cats },
			{ "FURN", ItemType.Furniture },
			{ "I_UP", ItemType.CatUpgradeItem },
			{ "FCM", ItemType.FCMSubscription },
			{ "BASK", ItemType.Delivery }
		};
		
		/// <summary>
		/// Keys are matched against the whole code, not a prefix. "FC" and "Tokens" both map to
		/// Tokens.
		/// </summary>
		private static readonly Dictionary<string, Currency> _currencyPrefixLookup = new Dictionary<string, Currency> {
			{ "HC", Currency.HC },
			{ "SC", Currency.SC },
			{ "FC", Currency.Tokens },
			{ "Tokens", Currency.Tokens },
			{ "Hearts", Currency.Hearts },
			{ "XP", Currency.XP},
			{ "EC", Currency.EventCurrency}
		};
		
		/// <summary>
		/// Single-letter codes mean "a random upgrade item of this rarity" rather than one specific
		/// item.
		/// </summary>
		private static readonly Dictionary<string, ItemRarity> _rarityPrefixLookup = new Dictionary<string, ItemRarity> {
			{ "C", ItemRarity.Common },
			{ "U", ItemRarity.Uncommon },
			{ "R", ItemRarity.Rare },
			{ "E", ItemRarity.Epic },
			{ "L", ItemRarity.Legendary }
		};
		
		private CatInstance _storedCatInstance;
		private CatManager _catManager;
		private FurnitureManager _furnitureManager;
		private InventoryManager _inventoryManager;
		private DataManager _dataManager;
		private LocalizationManager _localizationManager;
		private IGEventManager _igEventManager;
		private WorldManager _worldManager;
		private FCMManager _fcmManager;
		private StatisticsManager _statsManager;
        private ModalDialogueManager _modalDialogueManager;
        private DeliveryManager _deliveryManager;
        private MenuManager _menuManager;
        private CatInfoContainer _catInfoContainer;
        private CatInventoryContainer _catInventoryContainer;

		[Inject]
		private void Initialise(CatManager catManager, FurnitureManager furnitureManager, InventoryManager inventoryManager, DataManager dataManager, LocalizationManager localizationManager,
				IGEventManager igEventManager, WorldManager worldManager, FCMManager fcmManager, StatisticsManager statsManager, ModalDialogueManager modalDialogueManager, DeliveryManager deliveryManager,
				MenuManager menuManager, CatInfoContainer catInfoContainer, CatInventoryContainer catInventoryContainer) {
			_catManager = catManager;
			_furnitureManager = furnitureManager;
			_inventoryManager = inventoryManager;
			_dataManager = dataManager;
			_localizationManager = localizationManager;
			_igEventManager = igEventManager;
			_worldManager = worldManager;
			_fcmManager = fcmManager;
			_statsManager = statsManager;
			_modalDialogueManager = modalDialogueManager;
			_deliveryManager = deliveryManager;
			_menuManager = menuManager;
			_catInfoContainer = catInfoContainer;
			_catInventoryContainer = catInventoryContainer;
		}
		
		/// <summary>
		/// Classifies by the text before the last underscore. Currencies other than HC, SC and
		/// Tokens, and any unknown prefix, all fall back to GenericCurrency.
		/// </summary>
		public static ItemType GetItemTypeForID(string itemID) {
			// Find the last "_" along the id
			int lastDelimiterCharIndex = itemID.LastIndexOfAny(new[] {'_'});
			string idPrefix;
			
			// If there was no delimiter, just use the whole itemID
			if (lastDelimiterCharIndex < 0) {
				idPrefix = itemID;
			}
			else {
				// Slice the itemID so id includes everything before the last _
				idPrefix = itemID.Remove(lastDelimiterCharIndex);
			}
			
			// Check prefix for type or currency
			if (_itemPrefixLookup.ContainsKey(idPrefix)) {
				return _itemPrefixLookup[idPrefix];
			}
			
			if (_currencyPrefixLookup.ContainsKey(idPrefix)) {
				switch (_currencyPrefixLookup[idPrefix]) {
					case Currency.HC:
						return ItemType.HC;

					case Currency.SC:
						return ItemType.SC;

					case Currency.Tokens:
						return ItemType.FC;
				}
			}

			return ItemType.GenericCurrency;
		}

		//Creates list with all gift items from any of the elements in teh codes file to include chance
		public List<ItemInfoInstance> CreateGiftItemInstanceListForAllContents(List<string> contents) {
			var rewardList = new List<ItemInfoInstance>();
			foreach (var content in contents) {
				rewardList.AddRange(CreateGiftItemInstanceList(content));
			}
			return rewardList;
		}


		/// <summary>
		/// Checks run in order: whole-code currency, then rarity letter, then the prefix before the
		/// last underscore. Currencies and specific items give a single instance, rarity codes may
		/// give several, and unknown codes give null. A non-numeric amount makes int.Parse throw.
		/// </summary>
		public List<ItemInfoInstance> CreateGiftItemInstanceList(string giftItem) {
			// Parse rewardItemString into code and amount parts
			// itemString should be in the format: CODE:AMOUNT, e.g. XP:10, SC:1000
			string[] itemParts = giftItem.Split(new[] { ':' });
			string itemCode = itemParts[0];
			int amount = itemParts.Length > 1 ? int.Parse(itemParts[1]) : 1; // Default to 1 if no integer part was given

			if (_currencyPrefixLookup.ContainsKey(itemCode)) {
				// Item code was actually a currency (HC, SC, XP, etc.)
				var currency = _currencyPrefixLookup[itemCode];
				return new List<ItemInfoInstance> { new ItemInfoInstance(currency, amount) };
			}

			if (_rarityPrefixLookup.ContainsKey(itemCode)) {
				var rarity = _rarityPrefixLookup[itemCode];
				// Rarity codes are always split into chunks here, so one code can spread its
				// amount over several different items.
				return GetRandomCatUpgradeItemFromRarity(rarity, amount, true);
			}
			
			// Find the last "_" along the id, if there even is one
			var lastDelimiterCharIndex = itemCode.LastIndexOfAny(new[] { '_' });
			string idPrefix;
			string id;

			// If there was no delimiter, just use the whole itemID
			if (lastDelimiterCharIndex < 0) {
				idPrefix = itemCode;
				id = itemCode;
			}
			else {
				// Slice the itemID so id includes everything before the last _
				idPrefix = itemCode.Remove(lastDelimiterCharIndex);
				
				// Slice the itemID so id includes everything after it
				id = itemCode.Substring(lastDelimiterCharIndex + 1);
			}
			
			// Check prefix for type or currency
			if (_itemPrefixLookup.ContainsKey(idPrefix)) {
				var type = _itemPrefixLookup[idPrefix];

				switch (type) {
					case ItemType.Delivery:
						// Deliveries keep only the part after the last underscore as their id,
						// e.g. "BASK_x" becomes "x". All other types keep the full code.
						return new List<ItemInfoInstance> { new ItemInfoInstance(type, id, amount) };

					default:
						return new List<ItemInfoInstance> { new ItemInfoInstance(type, itemCode, amount) };
				}
			}

			Debug.LogWarningFormat("No item could be given for id: {0}", itemCode);

			return null;
		}
		
		/// <summary>
		/// Same parsing as CreateGiftItemInstanceList. A currency without a localization key here
		/// (EventCurrency) falls through to the prefix checks and ends at "Description not found".
		/// </summary>
		public string GetItemDescFromItemID(string rawItemID) {
			// Parse rawItemID into code and amount parts
			// itemString should be in the format: CODE:AMOUNT, e.g. XP:10, SC:1000
			string[] itemParts = rawItemID.Split(new[] { ':' });
			string itemCode = itemParts[0];
			int amount = itemParts.Length > 1 ? int.Parse(itemParts[1]) : 1; // Default to 1 if no integer part was given
			
			if (_currencyPrefixLookup.ContainsKey(itemCode)) {
				// Item code was actually a currency (HC, SC, XP, etc.)
				var currency = _currencyPrefixLookup[itemCode];
				string localizationKey = string.Empty;
				
				switch (currency) {
					case Currency.HC:
						localizationKey = "HC";
						break;

					case Currency.Hearts:
						localizationKey = "HEARTS";
						break;

					case Currency.SC:
						localizationKey = "SC";
						break;

					case Currency.Tokens:
						localizationKey = "TOKENS";
						break;

					case Currency.XP:
						localizationKey = "XP";
						break;
				}
				
				// An empty key means the currency has no text of its own, so the prefix checks are
				// tried instead.
				if (localizationKey != string.Empty) {
					return string.Format("{0} {1}", amount, _localizationManager.GetString(localizationKey));
				}
			}
			
			// Find the last "_" along the id, if there even is one
			var lastDelimiterCharIndex = itemCode.LastIndexOfAny(new[] { '_' });
			
			// Slice the itemID so idPrefix includes everything before the last _
			var idPrefix = lastDelimiterCharIndex < 0 ? itemCode : itemCode.Remove(lastDelimiterCharIndex);
			
			// Slice the itemID so id includes everything after it
			var id = itemCode.Substring(lastDelimiterCharIndex + 1);
			
			// Check prefix for type or currency
			if (_itemPrefixLookup.ContainsKey(idPrefix)) {
				var type = _itemPrefixLookup[idPrefix];

				switch (type) {
					case ItemType.Cats:
						var catNameLocalizationKeyName = string.Format("CAT_NAME_{0}", id);
						var catName = _localizationManager.GetString(catNameLocalizationKeyName);

						var localizationKeyDescription = _localizationManager.GetString("CAT_AS_EVENT_REWARD");                        
						return string.Format(localizationKeyDescription, catName);

					case ItemType.Furniture:
						return _localizationManager.GetString("SHOP_PACK_DESCRIPTION_FURNITURE");

					case ItemType.CatUpgradeItem:
						return _localizationManager.GetString("REWARD_ITEM_DESCRIPTION");

					case ItemType.FCMSubscription:
						return _localizationManager.GetString("MEMBER_NO_DESCRIPTION");
				}
			}

			Debug.LogWarningFormat("No item could be given for id: {0}", itemCode);

			return "Description not found";
		}

		public List<ItemInfoInstance> GiveItem(string giftItem) {
			// Get all items that are in that item instance; an unknown code gives none
			var itemInstances = CreateGiftItemInstanceList(giftItem) ?? new List<ItemInfoInstance>();
			
			foreach (var instance in itemInstances) {
				GiveItem(instance);
			}
			
			return itemInstances;
		}
		
		// Give the item to the player, takes modifier into account if bool is true
		public bool GiveItem(ItemInfoInstance giftItemInstance, bool shouldAccountForCurrencyModifiers = true) {
			switch (giftItemInstance.ItemType) {
				case ItemType.Cats:
					_catManager.CreateCatInWorldFromID(giftItemInstance.ItemID);
					break;

				case ItemType.Furniture:
					_furnitureManager.GiveFurniture(giftItemInstance.ItemID, giftItemInstance.Quantity);
					break;

				case ItemType.CatUpgradeItem:
					GiveCatUpgradeItem(giftItemInstance.ItemID, giftItemInstance.Quantity);
					break;

				case ItemType.FCMSubscription:
					GiveFCMSubscription(giftItemInstance.Quantity);
					break;

				case ItemType.GenericCurrency:
					//Check if we need to take modifier into account, if so perform check
					if (shouldAccountForCurrencyModifiers) {
						long modifier = _igEventManager.GetModifierForCurrency(giftItemInstance.Currency);
						// The modifier is applied to the instance itself, so callers see the
						// amount actually granted, e.g. 100 with modifier 2 becomes 200.
						giftItemInstance.Quantity *= (int)modifier;
					} 
					//Give the amount to the players inventory
					_inventoryManager.ModifyCurrency(giftItemInstance.Currency, giftItemInstance.Quantity);
					break;

				default:
					Debug.LogWarningFormat("No item could be given for id: {0}", giftItemInstance.ItemID);
					return false;
			}
			return true;
		}
		
		private ItemInfoInstance GiveCatUpgradeItemsFromReward(CatUpgradeItemData catUpgradeItem, int amount) {
			_inventoryManager.ModifyItem(catUpgradeItem, amount);

			return new ItemInfoInstance(ItemType.CatUpgradeItem, catUpgradeItem.ID, amount);
		}
		
		private ItemInfoInstance GiveFCMSubscription(int days) {
			_fcmManager.AppendDaysToFCM(days);
			return null;
		}

		/// <summary>
		/// Splits the amount into chunks and picks an item for each chunk. The int overload of
		/// Random.Range excludes its max, so each chunk is 5 up to one less than min(12,
		/// remaining). Example: 7 gives a chunk of 5 or 6, then a final chunk of 2 or 1. An amount
		/// of 5 or less stays one chunk. An amount of 0 or less gives an empty list.
		/// </summary>
		private List<ItemInfoInstance> GetRandomCatUpgradeItemFromRarity(ItemRarity rarity, int amount, bool useChunks = true) {
			var chunkInstances = new List<ItemInfoInstance>();
			var mergedInstances = new List<ItemInfoInstance>();

			var remaining = amount;

			while (remaining > 0) {
				int chunk = remaining;
				if (useChunks) {
					chunk = remaining <= _minChunkSize ? remaining : UnityEngine.Random.Range(_minChunkSize, Math.Min(_maxChunkSize, remaining));
				}

				remaining -= chunk;

				var selectedRarity = rarity;
				CatUpgradeItemData selectedItem = null;

				// While no item is picked, the same rarity is tried again one step lower via
				// Downgrade.
				while (selectedItem == null) {
					var eligibleItems = GetAvailableCatUpgradeItemsOfRarity(selectedRarity);

					selectedItem = eligibleItems.RandomItem();

					selectedRarity = selectedRarity.Downgrade();
				}

				chunkInstances.Add(new ItemInfoInstance(ItemType.CatUpgradeItem, selectedItem.ID, chunk));
			}

			// Merge chunk instance list down so that there's only one instance per cat upgrade item id
			foreach (var giftItem in chunkInstances) {
				var mergedItem = mergedInstances.Where(i => i.ItemID == giftItem.ItemID).FirstOrDefault();

				if (mergedItem == null) {
					mergedInstances.Add(giftItem);
				}
				else {
					// This adds into the first chunk instance seen for that id, so that object is
					// changed in place.
					mergedItem.Quantity += giftItem.Quantity;
				}
			}

			return mergedInstances;
		}

		private ItemInfoInstance GiveCatUpgradeItem(string upgradeItemCode, int amount) {
			var catUpgradeItem = _dataManager.CatUpgradeItemDB.Items.Where(i => i.ID == upgradeItemCode).FirstOrDefault();

			if (catUpgradeItem == null || amount == 0) {
				Debug.LogWarningFormat("No item given for code {0}", upgradeItemCode);
				return null;
			}

			return GiveCatUpgradeItemsFromReward(catUpgradeItem, amount);
		}

		public List<CatUpgradeItemData> GetAvailableCatUpgradeItems() {
			// Only cats with Level above 0 count towards which upgrade items are offered.
			var allCats = _worldManager.GetAllCats().Where(i => i.Level > 0).ToList();

			// If there are no cats in the world at all, it means this is from a reset and the player
			// should only get the single brush
			if (!allCats.Any()) {
				var brushItem = _dataManager.CatUpgradeItemDB.GetByID("I_UP_C1");
				return new List<CatUpgradeItemData> { brushItem };
			}

			var availableCatUpgradeItems = new List<CatUpgradeItemData>();

			foreach (var cat in allCats) {
				var catData = cat.Data as CatItemData;

				var upgradeItem1 = _dataManager.CatUpgradeItemDB.GetByID(catData.UpgradeItem1);
				var upgradeItem2 = _dataManager.CatUpgradeItemDB.GetByID(catData.UpgradeItem2);

				// Contains keeps each item once, so several cats sharing an item do not raise its
				// odds.
				if (!availableCatUpgradeItems.Contains(upgradeItem1)) {
					availableCatUpgradeItems.Add(upgradeItem1);
				}

				if (!availableCatUpgradeItems.Contains(upgradeItem2)) {
					availableCatUpgradeItems.Add(upgradeItem2);
				}
			}

			return availableCatUpgradeItems;
		}

		public List<CatUpgradeItemData> GetAvailableCatUpgradeItemsOfRarity(List<ItemRarity> rarities) {
			return GetAvailableCatUpgradeItems().Where(i => rarities.Contains(i.Rarity)).ToList();
		}

		public List<CatUpgradeItemData> GetAvailableCatUpgradeItemsOfRarity(ItemRarity rarity) {
			return GetAvailableCatUpgradeItemsOfRarity(new List<ItemRarity> { rarity });
		}

		/// <summary>
		/// Does nothing unless the event allows this tier. The tier is marked unlocked before the
		/// reward is granted. On successive playthroughs, furniture and cat rewards are replaced by
		/// the event's basket.
		/// </summary>
		public void GiveEventReward(int rewardIndex, bool isSuccessivePlaythrough = false, bool showAnimation = true) {
			if (_igEventManager.CanPlayerReceiveReward(rewardIndex)) {
				string reward = _igEventManager.ActiveIGEvent.TierRewards[rewardIndex];

				// At the top tier, a player who already owns that reward gets the secondary
				// replacement instead.
				if ((rewardIndex == _igEventManager.MaximumTier) && _igEventManager.PlayerAlreadyOwnedT6Reward()) {
					reward = _igEventManager.ActiveIGEvent.SecondaryReplacementReward;
				}

				_igEventManager.MarkRewardUnlocked(rewardIndex);

				// These are substring tests checked in order, so a reward containing "FURN" is
				// always treated as furniture, whatever else it contains.
				if (reward.Contains("FURN")) {
					if (isSuccessivePlaythrough) {
						reward = _igEventManager.ActiveIGEvent.ReplacementReward;
						GiveBasketEventReward(reward, showAnimation);
					}
					else {
						GiveFurnitureEventReward(reward);
					}
				}
				else if (reward.Contains("BASK")) {
					GiveBasketEventReward(reward, showAnimation);
				}
				else if (reward.Contains("CAT")) {
					if (isSuccessivePlaythrough) {
						reward = _igEventManager.ActiveIGEvent.ReplacementReward;
						GiveBasketEventReward(reward, showAnimation);
					}
					else {
						GiveCatReward(reward);
					}
				}

				Dictionary<string, string> statsDictionary = new Dictionary<string, string>() {
					{ "GoalIndex", rewardIndex.ToString() }, { "IsSuccessivePlaythrough", isSuccessivePlaythrough.ToString() }, { "EventID", _igEventManager.ActiveIGEvent.ID }
				};
				_statsManager.SendEvent(TrackedEvent.EventGoalReached, statsDictionary);
			}
		}

		private void GiveFurnitureEventReward(string rewardID) {
			GiveItem(rewardID);

			_modalDialogueManager.CreateNotificationDialogue(_localizationManager.GetString("EVENT_DIALOG_REWARD_TITLE"), _localizationManager.GetString("EVENT_DIALOG_REWARD_DESC"), false);
			_igEventManager.HandlePlayerClaimedReward();
		}

		private void GiveBasketEventReward(string rewardID, bool showAnimation = true) {
			// The +1 drops the underscore itself. With no underscore the result is 0, and the
			// whole id is kept.
			var lastDelimiterCharIndex = rewardID.LastIndexOfAny(new[] { '_' }) + 1;
			var id = rewardID.Remove(0, lastDelimiterCharIndex);
			var basketInstance = _deliveryManager.GetInstantBasket(id, true);

			if (basketInstance != null) {
				_deliveryManager.OpenEarnedDeliveryInstance(basketInstance, showAnimation);
			}
		}
		
		private void GiveCatReward(string rewardID) {
			var catData = _dataManager.CatsDB.GetByID(rewardID);

			//Check if the player already has the event cat
			if (_worldManager.HasPlayerUnlockedCat(rewardID)) {
				//Give the basket instead
				string basketRewardId = _igEventManager.ActiveIGEvent.ReplacementReward;
				// A cat the player already has is swapped for the event's basket.
				GiveBasketEventReward(basketRewardId);
			} else {
				// Bug ID 628 -  Event cat goodies got mixed up; post print screens from Apps Team
				// Sets the GiveCatReward to a scope variable so that when the cat reward message box is dismissed
				// the player will be diverted to the cat
				var catToAdd = new CatInstance(catData);

				//Add to the world
				_worldManager.AddCat(catToAdd);
				// Kept so the dismiss handler can open this cat's detail.
				_storedCatInstance = catToAdd;

				//Show the pop up on world to let users know that they unlocked this cat
				var info = _localizationManager.GetString("CAT_CLAIMED_DESCRIPTION");
				// Takes the second underscore-separated part, e.g. "CAT_7" gives the key
				// "CAT_NAME_7".
				var name = _localizationManager.GetString("CAT_NAME_" + rewardID.Split(new[] { '_' })[1]);
				var full = string.Format(info, name);

				_modalDialogueManager.CreateNotificationDialogue(_localizationManager.GetString("CAT_CLAIMED_TITLE"), full, false, HandleCatDialogueDismissed);
				// Places the cat in the café, reusing the instance added above.
				GiveItem(rewardID);
				_igEventManager.HandlePlayerClaimedReward();
			}
		}

		private void HandleCatDialogueDismissed(bool accepted) {
			_menuManager.OpenCatDetail(_storedCatInstance);
			_catInventoryContainer.RecreateCards();
			// Cleared after use so a later dismissal does not open a stale cat.
			_storedCatInstance = null;

			//Bug ID 167 - Added call to event cat if we receive a new cat in the event
			_catInfoContainer.TriggerAlternateCatUpgradeFeedback();
		}
		
		public void OnEventFinishedHandler(IGEventData eventData) {
			if(eventData.EventType == IGEventType.CAT_EVENT) {
				// Runs to Count() - 1, so the last tier is never handed out here. Animations are
				// off for these automatic grants.
				for(int i = 0; i < eventData.TierRewards.Count() - 1; i++) {
					GiveEventReward(i, _igEventManager.NumCompletions != 0, false);
				}
			}
		}
	}
}
