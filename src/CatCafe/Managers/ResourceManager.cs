/*
 * Resolves sprites, localisation keys, audio events, shop pack types and Spine skeleton data for
 * game content. Sprites come by two routes. Synchronous getters read SpriteAtlas objects from
 * `_cachedAtlases`, which CacheSpriteAtlases fills by loading each listed atlas bundle in turn
 * through AssetBundleManager. Async getters ask AssetBundleManager for a sprite inside a bundle's
 * atlas and hand it to a callback. The many "Into" wrappers wrap those callbacks to assign the
 * result to a UI Image or SpriteRenderer. Zenject must call Awake before any other member is used,
 * and the synchronous atlas getters need CacheSpriteAtlases to have finished and
 * UnloadCachedAssets not to have run since.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.UI.Minigame;
using DG.Tweening;
using Runaway.Extensions.Managers;
using Spine.Unity;
using UnityEngine;
using UnityEngine.U2D;
using Zenject;
using Sprite =UnityEngine.Sprite;
using SpriteAtlas = UnityEngine.U2D.SpriteAtlas;
using Image = UnityEngine.UI.Image;
namespace CatCafe.Managers
{
    /// <summary>
    /// Is a plain class with no MonoBehaviour of its own. Coroutine work inside CacheSpriteAtlases
    /// is handed to the injected CoroutineRunner.
    /// </summary>
    public class ResourceManager
    {
        /// <summary>
        /// Created in Awake, not injected. It serves the enum icons, delivery baskets, shop pack
        /// image paths and currency sprite names.
        /// </summary>
        private SpriteResourceManager _spriteManager;
        private DataManager _dataManager;
        /// <summary>
        /// Serves two roles: the bundle loads behind CacheSpriteAtlases, and every per-sprite async
        /// lookup.
        /// </summary>
        private AssetBundleManager _assetBundleManager;
        private CoroutineRunner _coroutineRunner;
        
        /// <summary>
        /// Each entry is used as the bundle name, as the asset name inside that bundle, and as the
        /// `_cachedAtlases` key. The synchronous getters index the dictionary with matching string
        /// literals, so renaming an entry without changing those literals makes them throw.
        /// UnloadCachedAssets walks this same list. "RatePrompt" and "CustomerParts" are absent, so
        /// they are never cached or unloaded here.
        /// </summary>
        private List<string> _atlasCacheList = new List<string>() {
            "Currencies",
            "Customisations",
            "Items",
            "Traits",
            "Environment",
            "Minigames",
            "Shelf",
            "CatPortraits",
            "Hints"
        };

        /// <summary>
        /// Keyed by atlas name from `_atlasCacheList`. Synchronous getters use the indexer
        /// directly, so a name that has not been cached throws KeyNotFoundException instead of
        /// returning null.
        /// </summary>
        private Dictionary<string, SpriteAtlas> _cachedAtlases = new Dictionary<string, SpriteAtlas>();
        
        /// <summary>
        /// Takes no arguments; dependencies arrive afterwards through the injected Awake method.
        /// </summary>
        public ResourceManager()
        {
        }

        /// <summary>
        /// Zenject calls this because of [Inject]; despite the name, it is not Unity's Awake
        /// message. Every other member reads the fields set here.
        /// </summary>
        [Inject]
        public void Awake(DataManager dataManager, IGEventManager iGEventManager, AssetBundleManager assetBundleManager, CoroutineRunner coroutineRunner )
        {
            _dataManager = dataManager;
            _spriteManager = new SpriteResourceManager(_dataManager, iGEventManager);
            _assetBundleManager = assetBundleManager;
            _coroutineRunner = coroutineRunner;
        }

        /// <summary>
        /// True while one CacheSpriteAtlases run is in progress. It lets later callers wait on that
        /// run instead of loading the same bundles a second time.
        /// </summary>
        private bool _atlasesLoading = false;
        /// <summary>
        /// Must be run as a coroutine by the caller. It loads the atlases strictly one after
        /// another in list order, so total time is roughly the sum of each bundle's load. Running
        /// it again after it completes reloads every atlas and overwrites the dictionary entries.
        /// </summary>
        public IEnumerator CacheSpriteAtlases()
        {
            // A second caller spins one frame at a time until the first run clears the flag.
            if (_atlasesLoading)
            {
                while (_atlasesLoading)
                {
                    yield return null;
                }

                // Ends without loading, because the first run has already filled the cache for
                // every name.
                yield break;
            }
            
            _atlasesLoading = true;
            foreach (var atlasName in _atlasCacheList)
            {
                
                // A fresh flag is made on each iteration. The lambda captures both the flag and
                // the foreach variable, which C# scopes per iteration, so each callback caches
                // under its own atlas name.
                bool finishedLoading = false;
                Action<SpriteAtlas> onCompleteAction = delegate(SpriteAtlas atlas)
                {
                    finishedLoading = true;
                    // The flag and the cache entry are set in the same callback call, so when the
                    // polling loop resumes, the atlas is already in the dictionary. If the bundle
                    // manager invokes the callback synchronously, the while loop below is skipped
                    // entirely.
                    CacheAtlas(atlasName, atlas);
                };
                
                
                // The bundle load runs on the injected runner rather than being yielded directly;
                // this coroutine only polls the flag the callback sets.
                _coroutineRunner.StartCoroutine(_assetBundleManager.GetAssetFromBundleCoroutine(atlasName, atlasName, onCompleteAction));

                // The next atlas is requested only once this flag turns true. If the callback is
                // never invoked, this coroutine does not finish and `_atlasesLoading` stays true.
                while (!finishedLoading)
                {
                    yield return null;
                }
                
            }
            // Cleared only after every listed atlas has reported back, which releases any callers
            // waiting at the top.
            _atlasesLoading = false;
        }

        /// <summary>
        /// Clears the dictionary first, so synchronous getters throw KeyNotFoundException
        /// afterwards rather than reading atlases from unloaded bundles. It does not touch
        /// `_atlasesLoading`, so a CacheSpriteAtlases run still in progress will go on adding
        /// entries.
        /// </summary>
        public void UnloadCachedAssets()
        {
            _cachedAtlases.Clear();
            foreach (var atlasName in _atlasCacheList)
            {
                UnityEngine.Debug.LogFormat("unloading {0}", atlasName);
                _assetBundleManager.UnloadAssetBundle(atlasName);
            }
        }

        /// <summary>
        /// Uses indexer assignment, so a repeated load replaces the entry instead of throwing as
        /// Dictionary.Add would on a duplicate key.
        /// </summary>
        private void CacheAtlas(string atlasName, SpriteAtlas loadedAtlas)
        {
            _cachedAtlases[atlasName] = loadedAtlas;
        }
        
        /// <summary>
        /// The null check runs when the sprite arrives, not at call time. A Unity object destroyed
        /// in the meantime compares equal to null, so a torn-down view is skipped. The GameObject
        /// is activated only on delivery, and for item types GetSpriteForIDAsync does not handle,
        /// no callback comes and the Image is left untouched.
        /// </summary>
        public void GetSpriteForID(string itemID, Image image)
        {
            GetSpriteForIDAsync(itemID, delegate(Sprite sprite)
            {
                if (image != null)
                {
                    image.sprite = sprite;
                    image.gameObject.SetActive(true);
                }
            });
        }
        
        /// <summary>
        /// Derives the item type from the ID alone, then picks the source. Cats use the CatItemData
        /// ResourceTag as the portrait name. Furniture and storage use the ID in the Customisations
        /// atlas. FC maps to Currency.Tokens, so an FC ID shows the sprite named by
        /// GetCurrencySpriteName(Tokens) in "Currencies". Unlisted types fall to the default and
        /// onLoadAction is never invoked.
        /// </summary>
        public void GetSpriteForIDAsync(string itemID, Action<Sprite> onLoadAction)
        {
            ItemType itemType = ItemManager.GetItemTypeForID(itemID);

            switch (itemType)
            {
                case ItemType.Cats:
                    CatItemData cat = _dataManager.CatsDB.GetByID(itemID);
                    GetCatPortraitAsync(cat.ResourceTag, onLoadAction);
                    break;
                case ItemType.Furniture:
                case ItemType.FurnitureStorage:
                    GetSpriteFromCustomisationID(itemID, onLoadAction);
                    break;
                case ItemType.CatUpgradeItem:
                    GetSpriteFromUpgradeItemIDAsync(itemID, onLoadAction);
                    break;
                case ItemType.HC:
                    GetSpriteFromCurrencyAsync(Currency.HC, onLoadAction);
                    break;
                case ItemType.SC:
                    GetSpriteFromCurrencyAsync(Currency.SC, onLoadAction);
                    break;
                case ItemType.FC:
                    GetSpriteFromCurrencyAsync(Currency.Tokens, onLoadAction);
                    break;
                case ItemType.Delivery:
                    // Resolved synchronously, so the callback fires before this method returns; it
                    // receives null for rarities outside 1 to 5.
                    onLoadAction(GetDeliveryPreviewSprite(itemID));
                    break;
                default:
                    break;
            }
        }
        
        /// <summary>
        /// Takes the type and ID from an ItemInfoInstance rather than deriving the type from an ID
        /// string; otherwise it follows the same assign-and-activate steps as GetSpriteForID.
        /// </summary>
        public void GetSpriteForGiftItemInstanceIntoImage(ItemInfoInstance giftItemInstance, Image image)
        {
            GetSpriteForInfoItemInstanceAsync(giftItemInstance, delegate(Sprite sprite)
            {
                if (image != null)
                {
                    image.sprite = sprite;
                    image.gameObject.SetActive(true);
                }
            });
        }
        
        /// <summary>
        /// Unlike GetSpriteForIDAsync, the type comes from the instance, and unhandled types are
        /// logged, though the callback still never fires for them.
        /// </summary>
        public void GetSpriteForInfoItemInstanceAsync(ItemInfoInstance giftItemInstance, Action<Sprite> onLoadAction)
        {
            switch(giftItemInstance.ItemType)
            {
                case ItemType.Cats:
                    CatItemData cat = _dataManager.CatsDB.GetByID(giftItemInstance.ItemID);
                    GetCatPortraitAsync(cat.ResourceTag, onLoadAction);
                    break;
                case ItemType.CatUpgradeItem:
                    GetSpriteFromUpgradeItemIDAsync(giftItemInstance.ItemID, onLoadAction);
                    break;
                case ItemType.GenericCurrency:
                case ItemType.HC:
                case ItemType.SC:
                case ItemType.FC:
                    // ItemType only selects this branch; the sprite comes from the instance's
                    // Currency field. An instance typed HC but carrying a different Currency
                    // therefore shows that other currency's sprite.
                    GetSpriteFromCurrencyAsync(giftItemInstance.Currency, onLoadAction);
                    break;
                case ItemType.Furniture:
                case ItemType.FurnitureStorage:
                    GetSpriteFromCustomisationID(giftItemInstance.ItemID, onLoadAction);
                    break;
                case ItemType.Delivery:
                    onLoadAction(GetDeliveryPreviewSprite(giftItemInstance.ItemID));
                    break;
                default:
                    Debug.Log(("GetSpriteForGiftItemInstance: Sprite not found for giftItemInstance of type: " + giftItemInstance.ItemType));
                    break;
            }
        }

        /// <summary>
        /// Reads from `_cachedAtlases`, so it needs CacheSpriteAtlases to have completed. Unhandled
        /// types get a freshly allocated placeholder sprite over a 1×1 texture with a zero-sized
        /// rect, not null. Furniture goes through GetSpriteFromFurnitureID, which reads the same
        /// Customisations atlas the async path loads.
        /// </summary>
        public Sprite GetSpriteForInfoItem(ItemInfoInstance giftItemInstance)
        {
            switch(giftItemInstance.ItemType)
            {
                case ItemType.Cats:
                    CatItemData cat = _dataManager.CatsDB.GetByID(giftItemInstance.ItemID);
                    return GetSpriteFromCatPortrait(cat.ResourceTag);
                case ItemType.CatUpgradeItem:
                    return GetSpriteFromUpgradeItemID(giftItemInstance.ItemID);
                case ItemType.GenericCurrency:
                case ItemType.HC:
                case ItemType.SC:
                case ItemType.FC:
                    return GetSpriteFromCurrency(giftItemInstance.Currency);
                case ItemType.Furniture:
                case ItemType.FurnitureStorage:
                    return GetSpriteFromFurnitureID(giftItemInstance.ItemID);
                case ItemType.Delivery:
                    return GetDeliveryPreviewSprite(giftItemInstance.ItemID);
                default:
                    Debug.Log(("GetSpriteForGiftItemInstance: Sprite not found for giftItemInstance of type: " + giftItemInstance.ItemType));
                    return Sprite.Create(new Texture2D(1,1), new Rect(0,0,0,0), Vector2.zero);
            }
        }
        
        /// <summary>
        /// Only element 0 of ContentList is considered, and indexing it fails when the list is
        /// empty. The cases do not share one timing. Upgrade items and cats load asynchronously.
        /// Furniture reads the cached atlas and delivery resolves at once, both calling back before
        /// return. GenericCurrency loads the pack's ImagePath instead of anything on the item.
        /// Types without a case, such as FurnitureStorage, never call back.
        /// </summary>
        public void GetSpriteForShopPackDataAsync(ShopPackData shopPackData, Action<Sprite> onLoadAction)
        {
            //Caveat: only take the 1st item in the list from the shop pack data
            ItemInfoInstance item = shopPackData.ContentList[0];
            switch(item.ItemType)
            {
                case ItemType.CatUpgradeItem:
                    GetSpriteFromUpgradeItemIDAsync(item.ItemID, onLoadAction);
                    break;
                case ItemType.Furniture:
                    onLoadAction(GetSpriteFromFurnitureID(item.ItemID));
                    break;
                case ItemType.Delivery:
                    onLoadAction(GetDeliveryPreviewSprite(item.ItemID));
                    break;
                case ItemType.GenericCurrency:
                    onLoadAction(_spriteManager.LoadSprite(shopPackData.ImagePath));
                    break;
                case ItemType.Cats:
                    // The cat name is the second '_'-separated part of the ID: "A_B_C" splits to
                    // ["A","B","C"] and yields "B". An ID with no underscore gives a one-element
                    // array, so index 1 throws IndexOutOfRangeException. This differs from other
                    // cat paths, which use the CatsDB ResourceTag.
                    string[] catItemID = item.ItemID.ToString().Split('_');
                    string catName = catItemID[1];
                    GetCatPortraitAsync(catName, onLoadAction);
                    break;
            }
        }
        
        /// <summary>
        /// Gets sprite for shop pack data (this should be used when not showing a shop pack on a UI Image as it loads it sync).
        /// </summary>
        /// <param name="shopPackData"></param>
        /// <returns></returns>
        public Sprite GetSpriteForShopPackData(ShopPackData shopPackData)
        {
            //Caveat: only take the 1st item in the list from the shop pack data
            ItemInfoInstance item = shopPackData.ContentList[0];
            // Every case returns directly, so the log and placeholder below are reached only for
            // item types with no case here. Furniture, upgrade items and cats all read
            // `_cachedAtlases`, which must already be filled.
            switch(item.ItemType)
            {
                case ItemType.CatUpgradeItem:
                    return GetSpriteFromUpgradeItemID(item.ItemID);
                case ItemType.Furniture:
                    return GetSpriteFromFurnitureID(item.ItemID);
                case ItemType.Delivery:
                    return GetDeliveryPreviewSprite(item.ItemID);
                case ItemType.GenericCurrency:
                    return _spriteManager.LoadSprite(shopPackData.ImagePath);
                case ItemType.Cats:
                    string[] catItemID = item.ItemID.ToString().Split('_');
                    string catName = catItemID[1];
                    return GetSpriteFromCatPortrait(catName);
            }
            
            // Returns a new placeholder sprite rather than null, so callers can assign the result
            // without a null check.
            Debug.LogFormat("Cannot find content related to {0}", item.ItemID);
            return Sprite.Create(new Texture2D(1,1), new Rect(0,0,0,0), Vector2.zero);
        }
        

        /// <summary>
        /// The sprite is resolved synchronously and assigned at once. Unlike the async wrappers,
        /// this does not check the Image for null or activate its GameObject.
        /// </summary>
        public void GetSpriteForShopPackDataIntoImage(ShopPackData shopPackData, Image image)
        {
            Sprite sprite = GetSpriteForShopPackData(shopPackData);
            image.sprite = sprite;
        }
        
        /// <summary>
        /// Rarity 1 maps to the Common basket, 2 to Uncommon, 3 to Rare, 4 to Epic and 5 to
        /// Legendary. Any other value returns null, including 0, which
        /// GetLocalizationKeyFromBasketRarity treats as basic.
        /// </summary>
        public Sprite GetDeliveryPreviewSprite(string deliveryID)
        {
            DeliveryItemData deliveryItem = _dataManager.DeliveryItemsDB.GetByID(deliveryID);
            switch (deliveryItem.Rarity)
            {
                case 1:
                    return _spriteManager.LoadSpriteFromEnum(IconSpriteType.DeliveryBasketCommon);
                case 2:
                    return _spriteManager.LoadSpriteFromEnum(IconSpriteType.DeliveryBasketUncommon);
                case 3:
                    return _spriteManager.LoadSpriteFromEnum(IconSpriteType.DeliveryBasketRare);
                case 4:
                    return _spriteManager.LoadSpriteFromEnum(IconSpriteType.DeliveryBasketEpic);
                case 5:
                    return _spriteManager.LoadSpriteFromEnum(IconSpriteType.DeliveryBasketLegendary);
                default:
                   return null;
            }
        }

        public Sprite GetSpriteFromEnum(IconSpriteType spriteEnum)
        {
            return _spriteManager.LoadSpriteFromEnum(spriteEnum);
        }
        
        /// <summary>
        /// Needs the "Items" atlas to be cached. SpriteAtlas.GetSprite returns a clone of the
        /// matching sprite, so each call yields a new Sprite object, or null when no sprite has
        /// that name.
        /// </summary>
        public Sprite GetSpriteFromUpgradeItemID(string itemID)
        {
            return _cachedAtlases["Items"].GetSprite(itemID);
        }
        
        /// <summary>
        /// Goes through AssetBundleManager with bundle and atlas both named "Items", so it does not
        /// depend on CacheSpriteAtlases having run.
        /// </summary>
        public void GetSpriteFromUpgradeItemIDAsync(string itemID, Action<Sprite> onLoadAction)
        {
            _assetBundleManager.GetSpriteFromAtlasAsync("Items", "Items",itemID,onLoadAction);
        }
        
        /// <summary>
        /// When the sprite arrives, assigns it to the renderer and activates the renderer's
        /// GameObject.
        /// </summary>
        public void GetSpriteFromUpgradeItemIntoSpriteRenderer(string itemID, SpriteRenderer sr)
        {
            GetSpriteFromUpgradeItemIDAsync(
                itemID, 
                delegate(Sprite sprite)
                {
                    sr.sprite = sprite;
                    sr.gameObject.SetActive(true);
                });
        }

        /// <summary>
        /// Both checks only log, using a rich-text colour tag for the Unity console. A null sprite
        /// is still assigned, which clears the Image's current sprite, and the object is still
        /// activated.
        /// </summary>
        public void GetSpriteFromUpgradeItemIntoImage(string itemID, Image image)
        {
            if (image == null)
            {
                UnityEngine.Debug.LogFormat("<color='red'>The image provided was null.</color>");
            }
            
            Action<Sprite> onLoadAction = delegate(Sprite sprite)
            {
                if (sprite == null)
                {
                    UnityEngine.Debug.LogFormat("<color='red'>Unable to find sprite for item id: {0}</color>", itemID);
                }

                image.sprite = sprite;
                image.gameObject.SetActive(true);
            };

            GetSpriteFromUpgradeItemIDAsync(
                itemID,
                onLoadAction);
        }

        /// <summary>
        /// The furniture ID is used unchanged as the sprite name in the cached Customisations
        /// atlas.
        /// </summary>
        public Sprite GetSpriteFromFurnitureID(string furnitureID)
        {
            return _cachedAtlases["Customisations"].GetSprite(furnitureID);
        }
        
        /// <summary>
        /// Appends a suffix to the ID: "X" looks up "X_Foreground" in the same atlas.
        /// </summary>
        public Sprite GetForegroundSpriteFromFurnitureID(string furnitureID)
        {
            string name = string.Format("{0}{1}", furnitureID, "_Foreground");
            return GetSpriteFromFurnitureID(name);
        }

        /// <summary>
        /// Tries "Preview_X" first. GetSprite gives null when no sprite matches that name, and only
        /// then does it fall back to plain "X". Both lookups need the Customisations atlas to be
        /// cached.
        /// </summary>
        public Sprite GetPreviewOrDefaultSpriteFromFurnitureID(string furnitureID)
        {
            string name = string.Format("{0}{1}", "Preview_", furnitureID);
            Sprite previewSprite = GetSpriteFromFurnitureID(name);
            if (previewSprite != null)
            {
                return previewSprite;
            }

            return GetSpriteFromFurnitureID(furnitureID);
        }
        
        /// <summary>
        /// Delegates to SpriteResourceManager instead of the Customisations atlas that
        /// GetPreviewOrDefaultSpriteFromFurnitureID reads.
        /// </summary>
        public Sprite GetPreviewSpriteFromFurnitureID(string furnitureID)
        {
            return _spriteManager.GetPreviewSpriteForFurnitureID(furnitureID);
        }

        /// <summary>
        /// The string is the sprite name inside the cached "Currencies" atlas.
        /// </summary>
        public Sprite GetSpriteFromCurrency(string currencyName)
        {
            return _cachedAtlases["Currencies"].GetSprite(currencyName);
        }
        
        /// <summary>
        /// SpriteResourceManager converts the enum to a sprite name, which is then looked up in the
        /// cached atlas.
        /// </summary>
        public Sprite GetSpriteFromCurrency(Currency currency)
        {
            string currencyName = _spriteManager.GetCurrencySpriteName(currency);
            return GetSpriteFromCurrency(currencyName);
        }

        /// <summary>
        /// Uses the same enum-to-name conversion as the synchronous overload, but loads through the
        /// bundle manager instead of the cache.
        /// </summary>
        public void GetSpriteFromCurrencyAsync(Currency currencyType, Action<Sprite> onLoadAction)
        {
            string currencyName = _spriteManager.GetCurrencySpriteName(currencyType);
            GetCurrencySpriteAsync(currencyName, onLoadAction);
        }
        
        public void GetCurrencySpriteAsync(string currencyName, Action<Sprite> onLoadAction)
        {
            _assetBundleManager.GetSpriteFromAtlasAsync("Currencies", "Currencies", currencyName, onLoadAction);
        }
        
        /// <summary>
        /// Assigns the sprite and activates the Image's GameObject once the currency sprite
        /// arrives.
        /// </summary>
        public void GetCurrencySpriteIntoImage(Currency currency, Image image)
        {
            GetSpriteFromCurrencyAsync(
                currency,
                delegate(Sprite sprite)
                {
                    image.sprite = sprite;
                    image.gameObject.SetActive(true);
                });
        }
        
        /// <summary>
        /// Reads the cached "Hints" atlas by the given sprite name.
        /// </summary>
        public Sprite GetSpriteFromGoalHelpSpriteName(string goalHelpSpriteName)
        {
            return _cachedAtlases["Hints"].GetSprite(goalHelpSpriteName);
        }

        /// <summary>
        /// Despite the callback signature, this is synchronous. It reads the cached "Traits" atlas
        /// and calls back before returning, so it needs caching done. The name uses the enum's
        /// integer value: a trait whose underlying value is 3 looks up "Trait_3". Renumbering
        /// CatTrait therefore changes which sprite each trait shows.
        /// </summary>
        public void GetSpriteFromCatTraitAsync(CatTrait catTrait, Action<Sprite> onLoadAction)
        {
            string traitID = "Trait_" + (int)catTrait;
            onLoadAction(_cachedAtlases["Traits"].GetSprite(traitID));
        }

        /// <summary>
        /// Reads the cached "Environment" atlas by the given sprite name.
        /// </summary>
        public Sprite GetSpriteFromEnvironmentName(string name)
        {
            return _cachedAtlases["Environment"].GetSprite(name);
        }
        
        /// <summary>
        /// The async counterpart of GetSpriteFromFurnitureID; it loads from the Customisations
        /// bundle without needing the cache.
        /// </summary>
        public void GetSpriteFromCustomisationID(string furnitureID, Action<Sprite> onLoadAction)
        {
            _assetBundleManager.GetSpriteFromAtlasAsync(
                "Customisations", 
                "Customisations", 
                furnitureID,
                onLoadAction);
        }
        
        /// <summary>
        /// Adds the same prefix as the synchronous preview lookup: "X" loads "Preview_X".
        /// </summary>
        public void GetPreviewSpriteFromCustomisationID(string furnitureID, Action<Sprite> onLoadAction)
        {
            string spriteName = string.Format("{0}{1}", "Preview_", furnitureID);
            
            _assetBundleManager.GetSpriteFromAtlasAsync(
                "Customisations", 
                "Customisations", 
                spriteName,
                onLoadAction);
        }

        /// <summary>
        /// Chains two async loads. If the preview result is null, the plain sprite is requested and
        /// its result passed on, so onLoadAction fires once per call either way, sometimes after
        /// two loads.
        /// </summary>
        public void GetPreviewOrDefaultCustomisationSprite(string furnitureID, Action<Sprite> onLoadAction)
        {
            GetPreviewSpriteFromCustomisationID(furnitureID, delegate(Sprite sprite)
            {
                if (sprite != null)
                {
                    onLoadAction(sprite);
                }
                else
                {
                    GetSpriteFromCustomisationID(furnitureID, onLoadAction);
                }
            });
        }

        /// <summary>
        /// Because the trait lookup is synchronous, the Image is updated before this method
        /// returns.
        /// </summary>
        public void GetSpriteFromCatTraitIntoImage(CatTrait catTrait, Image image)
        {
            GetSpriteFromCatTraitAsync(catTrait, delegate(Sprite sprite)
            {
                if (image != null)
                {
                    image.sprite = sprite;
                    image.gameObject.SetActive(true);
                }
            });
        }

        /// <summary>
        /// Has the same name as the Image overload but targets a SpriteRenderer; it also assigns
        /// before returning.
        /// </summary>
        public void GetSpriteFromCatTraitIntoImage(CatTrait catTrait, SpriteRenderer renderer)
        {
            GetSpriteFromCatTraitAsync(catTrait, delegate(Sprite sprite)
            {
                if (renderer != null)
                {
                    renderer.sprite = sprite;
                    renderer.gameObject.SetActive(true);
                }
            });
        }

        /// <summary>
        /// Replaces slashes with dashes and appends the name with no separator added. "Head/Ears/"
        /// with "Round" gives "Head-Ears-Round", while "Head/Ears" with "Round" gives
        /// "Head-EarsRound".
        /// </summary>
        public string GetCustomerPartBundleID(string partPath, string partName)
        {
            string translatedPath = partPath.Replace('/', ('-'));

            string partID = string.Format("{0}{1}",translatedPath, partName);
            
            return partID;
        }
        
        /// <summary>
        /// The callback always reaches SetSprite and onLoadAction, even when the sprite is missing;
        /// that case is only logged. The string passed back is the same part ID that was used for
        /// the bundle lookup.
        /// </summary>
        public void GetCustomerPartIntoCustomerPartMixInstance(string partPath, string partName, CustomerPartMixInstance partMixInstance, Action<string> onLoadAction)
        {
            GetCustomerPartAsync(partPath, partName, delegate(Sprite sprite)
            {
                if (sprite == null)
                {
                    UnityEngine.Debug.LogFormat("<color='red'>Missing sprite for part: {0}</color>", GetCustomerPartBundleID(partPath, partName));
                }

                partMixInstance.SetSprite(sprite);
                onLoadAction(GetCustomerPartBundleID(partPath, partName));
            });
        }
        
        /// <summary>
        /// Loads a standalone Sprite asset named by the part ID from the "CustomerParts" bundle,
        /// not a sprite inside an atlas.
        /// </summary>
        public void GetCustomerPartAsync(string partPath, string partName, Action<Sprite> onLoadAction)
        {
            string partID = GetCustomerPartBundleID(partPath, partName);
            _assetBundleManager.GetAssetFromBundleAsync<Sprite>("CustomerParts", partID, onLoadAction);
        }

        /// <summary>
        /// The resource tag is used as the sprite name in the CatPortraits atlas of the bundle of
        /// the same name.
        /// </summary>
        public void GetCatPortraitAsync(string catResourceTag, Action<Sprite> onLoadAction)
        {
            _assetBundleManager.GetSpriteFromAtlasAsync(
                "CatPortraits",
                "CatPortraits", 
                catResourceTag,
                onLoadAction);
        }
        
        /// <summary>
        /// Reads the cached atlas. Callers pass either a cat's ResourceTag or the name split out of
        /// a shop pack item ID.
        /// </summary>
        public Sprite GetSpriteFromCatPortrait(string catName)
        {
            return _cachedAtlases["CatPortraits"].GetSprite(catName);
        }
        
        /// <summary>
        /// Only assigns the sprite; unlike GetSpriteForID, it does not activate the Image's
        /// GameObject.
        /// </summary>
        public void GetCatPortraitIntoImage(string catResourceTag, Image image)
        {
            GetCatPortraitAsync(catResourceTag, delegate(Sprite sprite)
            {
                if(image != null)
                {
                    image.sprite = sprite;
                }
            });
        }
        
        /// <summary>
        /// Assigns the Customisations sprite once loaded and skips a renderer that has since been
        /// destroyed; nothing is activated.
        /// </summary>
        public void GetFurnitureSpriteIntoRenderer(string furnitureID, SpriteRenderer renderer)
        {
            GetSpriteFromCustomisationID(furnitureID, delegate(Sprite sprite)
            {
                if (renderer != null)
                {
                    renderer.sprite = sprite;
                }
            });
        }
        
        /// <summary>
        /// Does the same as the renderer version, but for a UI Image, despite the parameter name.
        /// </summary>
        public void GetFurnitureSpriteIntoImage(string furnitureID, Image renderer)
        {
            GetSpriteFromCustomisationID(furnitureID, delegate(Sprite sprite)
            {
                if (renderer != null)
                {
                    renderer.sprite = sprite;
                }
            });
        }

        /// <summary>
        /// Loads from the "Minigames" bundle, so it does not need the cache.
        /// </summary>
        public void GetSpriteFromMinigameAsync(string spriteName, Action<Sprite> onLoadAction)
        {
            _assetBundleManager.GetSpriteFromAtlasAsync("Minigames", "Minigames", spriteName, onLoadAction);
        }
        
        /// <summary>
        /// Throws KeyNotFoundException if "Minigames" has not been cached yet.
        /// </summary>
        public Sprite GetSpriteFromMinigame(string spriteName)
        {
            var s = _cachedAtlases["Minigames"];
           
            return s.GetSprite(spriteName);
        }
        
        /// <summary>
        /// Each ingredient maps to a fixed sprite name in the cached Minigames atlas. Values with
        /// no case are logged and get a new placeholder sprite.
        /// </summary>
        public Sprite GetSpriteFromDrinkIngredient(MinigameMakeCoffee.Ingredient ingredient)
        {
            switch(ingredient)
            {
                case MinigameMakeCoffee.Ingredient.Coffee:
                    return _cachedAtlases["Minigames"].GetSprite("Coffee");
                case MinigameMakeCoffee.Ingredient.Milk:
                    return _cachedAtlases["Minigames"].GetSprite("Milk");
                case MinigameMakeCoffee.Ingredient.Tea:
                    return _cachedAtlases["Minigames"].GetSprite("Tea");
                case MinigameMakeCoffee.Ingredient.Sugar:
                    return _cachedAtlases["Minigames"].GetSprite("Sugar");
            }
            
            Debug.LogFormat("Cannot find content related to {0}", ingredient.ToString());
            return Sprite.Create(new Texture2D(1,1), new Rect(0,0,0,0), Vector2.zero);
        }
        
        /// <summary>
        /// Two sprite names differ from the enum names: Egg maps to "Eggs" and Vinaigrette to
        /// "Dressing". Renaming the atlas sprites therefore means updating these literals.
        /// </summary>
        public Sprite GetSpriteFromSaladIngredient(MinigameMakeSalad.Ingredient ingredient)
        {
            switch(ingredient)
            {
                case MinigameMakeSalad.Ingredient.Capsicum:
                    return _cachedAtlases["Minigames"].GetSprite("Capsicum");
                case MinigameMakeSalad.Ingredient.Egg:
                    return _cachedAtlases["Minigames"].GetSprite("Eggs");
                case MinigameMakeSalad.Ingredient.Tomatoes:
                    return _cachedAtlases["Minigames"].GetSprite("Tomatoes");
                case MinigameMakeSalad.Ingredient.Vinaigrette:
                    return _cachedAtlases["Minigames"].GetSprite("Dressing");
            }
            
            Debug.LogFormat("Cannot find content related to {0}", ingredient.ToString());
            return Sprite.Create(new Texture2D(1,1), new Rect(0,0,0,0), Vector2.zero);
        }
        
        /// <summary>
        /// Syrup uses the "ChocSauce" sprite, the same one the sundae ChocSauce ingredient uses.
        /// </summary>
        public Sprite GetSpriteFromWaffleIngredient(MinigameMakeWaffles.Ingredient ingredient)
        {
            switch(ingredient)
            {
                case MinigameMakeWaffles.Ingredient.Syrup:
                    return _cachedAtlases["Minigames"].GetSprite("ChocSauce");
                case MinigameMakeWaffles.Ingredient.Banana:
                    return _cachedAtlases["Minigames"].GetSprite("BananaBowel");
                case MinigameMakeWaffles.Ingredient.Berry:
                    return _cachedAtlases["Minigames"].GetSprite("BerriesBowl");
                case MinigameMakeWaffles.Ingredient.Cream:
                    return _cachedAtlases["Minigames"].GetSprite("CreamContainer");
            }
            
            Debug.LogFormat("Cannot find content related to {0}", ingredient.ToString());
            return Sprite.Create(new Texture2D(1,1), new Rect(0,0,0,0), Vector2.zero);
        }
        
        /// <summary>
        /// Maps sundae ingredients to bowl sprite names in the cached Minigames atlas, with the
        /// same placeholder fallback.
        /// </summary>
        public Sprite GetSpriteFromSundaeIngredient(MinigameMakeSundae.Ingredient ingredient)
        {
            switch(ingredient)
            {
                case MinigameMakeSundae.Ingredient.Candy:
                    return _cachedAtlases["Minigames"].GetSprite("CandyBowl");
                case MinigameMakeSundae.Ingredient.Cherries:
                    return _cachedAtlases["Minigames"].GetSprite("CherryBowl");
                case MinigameMakeSundae.Ingredient.ChocSauce:
                    return _cachedAtlases["Minigames"].GetSprite("ChocSauce");
                case MinigameMakeSundae.Ingredient.Wafers:
                    return _cachedAtlases["Minigames"].GetSprite("WaferBowl");
            }
            
            Debug.LogFormat("Cannot find content related to {0}", ingredient.ToString());
            return Sprite.Create(new Texture2D(1,1), new Rect(0,0,0,0), Vector2.zero);
        }
        
        /// <summary>
        /// Maps the four smoothie ingredients to their bowl sprite names, with the same placeholder
        /// fallback.
        /// </summary>
        public Sprite GetSpriteFromSmoothieIngredient(MinigameMakeSmoothie.Ingredient ingredient)
        {
            switch(ingredient)
            {
                case MinigameMakeSmoothie.Ingredient.BananaBerry:
                    return _cachedAtlases["Minigames"].GetSprite("BananaBerryBowl");
                case MinigameMakeSmoothie.Ingredient.KiwiApple:
                    return _cachedAtlases["Minigames"].GetSprite("KiwiAppleBowl");
                case MinigameMakeSmoothie.Ingredient.PineMango:
                    return _cachedAtlases["Minigames"].GetSprite("PineMangoBowl");
                case MinigameMakeSmoothie.Ingredient.SpinachAvo:
                    return _cachedAtlases["Minigames"].GetSprite("SpinachAvoBowl");
            }
            
            Debug.LogFormat("Cannot find content related to {0}", ingredient.ToString());
            return Sprite.Create(new Texture2D(1,1), new Rect(0,0,0,0), Vector2.zero);
        }
        
        /// <summary>
        /// Maps icon enums to names in the cached "Shelf" atlas. Unlisted values fall back to the
        /// Flutter icon instead of a placeholder.
        /// </summary>
        public Sprite GetShelfSprite(IconSpriteType iconSpriteType)
        {
            switch(iconSpriteType)
            {
                case IconSpriteType.FlutterIcon:
                    return GetShelfSprite("Icon_Flutter");
                case IconSpriteType.StarlightIcon:
                    return GetShelfSprite("Icon_Starlight");
                case IconSpriteType.SplashIcon:
                    return GetShelfSprite("Icon_Splash");
                case IconSpriteType.CatCafeBanner:
                    return GetShelfSprite("FeatureArt_CatCafe");
                case IconSpriteType.FlutterBanner:
                    return GetShelfSprite("FeatureArt_Flutter");
                case IconSpriteType.StarlightBanner:
                    return GetShelfSprite("FeatureArt_Starlight");
                case IconSpriteType.SplashBanner:
                    return GetShelfSprite("FeatureArt_Splash");
                case IconSpriteType.Email:
                    return GetShelfSprite("Icon_Email");
                case IconSpriteType.Facebook:
                    return GetShelfSprite("Facebook2");
                case IconSpriteType.Twitter:
                    return GetShelfSprite("Twitter2");
                default:
                    return GetShelfSprite("Icon_Flutter");
            }
        }
        
        /// <summary>
        /// Throws KeyNotFoundException until "Shelf" has been cached.
        /// </summary>
        public Sprite GetShelfSprite(string spriteName)
        {
            return _cachedAtlases["Shelf"].GetSprite(spriteName);
        }

        /// <summary>
        /// "RatePrompt" is not in `_atlasCacheList`, so these sprites can only be reached through
        /// this async load and UnloadCachedAssets does not unload them.
        /// </summary>
        public void GetRatePromptSpriteAsync(string spriteName, Action<Sprite> onLoadAction)
        {
            _assetBundleManager.GetSpriteFromAtlasAsync("RatePrompt", "RatePrompt", spriteName, onLoadAction);
        }
        
        /// <summary>
        /// Assigns the sprite once loaded, with no activation.
        /// </summary>
        public void GetRatePromptSpriteIntoImage(string spriteName, Image image)
        {
            GetRatePromptSpriteAsync(spriteName, delegate(Sprite sprite)
            {
                image.sprite = sprite;
            });
        }

        /// <summary>
        /// Index 0 holds the front sprite and index 1 the back, the same icon
        /// GetDeliveryPreviewSprite returns. Rarity 4 gives [EpicFront, Epic]. Unknown rarities
        /// fall back to the Common pair, where GetDeliveryPreviewSprite returns null.
        /// </summary>
        public Sprite[] GetFrontAndBackSpritesFromBasketRarity(int basketRarity)
        {
            Sprite[] frontAndBackSprites = new Sprite[2];

            switch (basketRarity)
            {
                case 1:
                {
                    frontAndBackSprites[0] =
                        _spriteManager.LoadSpriteFromEnum(IconSpriteType.DeliveryBasketCommonFront);
                    frontAndBackSprites[1] = _spriteManager.LoadSpriteFromEnum(IconSpriteType.DeliveryBasketCommon);
                    break;
                }
                case 2:
                {
                    frontAndBackSprites[0] =
                        _spriteManager.LoadSpriteFromEnum(IconSpriteType.DeliveryBasketUncommonFront);
                    frontAndBackSprites[1] = _spriteManager.LoadSpriteFromEnum(IconSpriteType.DeliveryBasketUncommon);
                    break;
                }
                case 3:
                {
                    frontAndBackSprites[0] = _spriteManager.LoadSpriteFromEnum(IconSpriteType.DeliveryBasketRareFront);
                    frontAndBackSprites[1] = _spriteManager.LoadSpriteFromEnum(IconSpriteType.DeliveryBasketRare);
                    break;
                }
                case 4:
                {
                    frontAndBackSprites[0] = _spriteManager.LoadSpriteFromEnum(IconSpriteType.DeliveryBasketEpicFront);
                    frontAndBackSprites[1] = _spriteManager.LoadSpriteFromEnum(IconSpriteType.DeliveryBasketEpic);
                    break;
                }
                case 5:
                {
                    frontAndBackSprites[0] =
                        _spriteManager.LoadSpriteFromEnum(IconSpriteType.DeliveryBasketLegendaryFront);
                    frontAndBackSprites[1] = _spriteManager.LoadSpriteFromEnum(IconSpriteType.DeliveryBasketLegendary);
                    break;
                }
                default:
                {
                    frontAndBackSprites[0] =
                        _spriteManager.LoadSpriteFromEnum(IconSpriteType.DeliveryBasketCommonFront);
                    frontAndBackSprites[1] = _spriteManager.LoadSpriteFromEnum(IconSpriteType.DeliveryBasketCommon);
                    break;
                }
            }

            return frontAndBackSprites;
        }
        
        /// <summary>
        /// Matches exact, case-sensitive strings; a null string matches no case and reaches the
        /// log. "Hearts" and "DeliveryCurrency" share one icon, as do "Tokens" and
        /// "FurnitureCurrency". For "I", the literal "I" itself is passed as the upgrade item ID.
        /// </summary>
        public Sprite GetSpriteFromDeliveryString(string deliveryString)
        {
            switch(deliveryString)
            {
                case "I":
                    return _spriteManager.GetSpriteForUpgradeItemID(deliveryString);
                case "SC":
                    return _spriteManager.LoadSpriteFromEnum(IconSpriteType.SC);
                case "Hearts":
                case "DeliveryCurrency":
                    return _spriteManager.LoadSpriteFromEnum(IconSpriteType.Hearts);
                case "HC":
                    return _spriteManager.LoadSpriteFromEnum(IconSpriteType.HC);
                case "XP":
                    return _spriteManager.LoadSpriteFromEnum(IconSpriteType.XP);
                case "Tokens":
                case "FurnitureCurrency":
                    return _spriteManager.LoadSpriteFromEnum(IconSpriteType.Tokens);
                case "KittenCurrency":
                    return _spriteManager.LoadSpriteFromEnum(IconSpriteType.KittenCurrency);
            }
            
            Debug.LogFormat("Cannot find content related to {0}", deliveryString);
            // Unmatched strings get a newly created placeholder sprite, not null.
            return Sprite.Create(new Texture2D(1,1), new Rect(0,0,0,0), Vector2.zero);
        }
        
        /// <summary>
        /// Only HC, SC and Tokens have collect sounds; every other currency yields AudioEvent.NONE.
        /// </summary>
        public AudioEvent GetAudioEventFromCollectCurrency(Currency currencyType)
        {
            switch (currencyType)
            {
                case Currency.HC:
                    return AudioEvent.CollectHC;
                case Currency.SC:
                    return AudioEvent.CollectSC;
                case Currency.Tokens:
                    return AudioEvent.CollectTokens;
                default:
                    return AudioEvent.NONE;
            }
        }
        
        /// <summary>
        /// A null or empty item ID selects the currency key. Otherwise currencyType is ignored and
        /// the item type decides.
        /// </summary>
        public string GetLocalizationKeyForItemOrCurrency(string itemID, ItemType itemType, Currency currencyType)
        {
            string returnString = string.Empty;

            if (string.IsNullOrEmpty(itemID))
            {
                returnString = GetLocalizationKeyForCurrency(currencyType);
            }
            else
            {
                returnString = GetLocalizationKeyForItem(itemID, itemType);
            }
            
            return returnString;
        }

        /// <summary>
        /// Types with no case, such as GenericCurrency, return string.Empty. FC resolves through
        /// Currency.Tokens.
        /// </summary>
        public string GetLocalizationKeyForItem(string itemID, ItemType itemType)
        {
            string returnString = string.Empty;

            switch (itemType)
            {
                case ItemType.Cats:
                    returnString = GetLocalizationKeyForCat(itemID);
                    break;
                case ItemType.CatUpgradeItem:
                    returnString = GetLocalizationKeyForCatUpgradeItem(itemID);
                    break;
                case ItemType.Delivery:
                    returnString = GetLocalizationKeyFoDelivery(itemID);
                    break;
                case ItemType.Furniture:
                case ItemType.FurnitureStorage:
                    returnString = GetLocalizationKeyForFurniture(itemID);
                    break;
                case ItemType.FC:
                    returnString = GetLocalizationKeyForCurrency(Currency.Tokens);
                    break;
                case ItemType.HC:
                    returnString = GetLocalizationKeyForCurrency(Currency.HC);
                    break;
                case ItemType.SC:
                    returnString = GetLocalizationKeyForCurrency(Currency.SC);
                    break;
                default:
                    break;
            }

            return returnString;
        }
        
        /// <summary>
        /// The item's Name field from the database is used directly as the localisation key.
        /// </summary>
        public string GetLocalizationKeyForCatUpgradeItem(string itemID)
        {
            return _dataManager.CatUpgradeItemDB.GetByID(itemID).Name;
        }        
        
        public string GetLocalizationKeyForCat(string catID)
        {
            return _dataManager.CatsDB.GetByID(catID).Name;
        }

        public string GetLocalizationKeyForFurniture(string itemID)
        {
            return _dataManager.FurnitureDB.GetByID(itemID).Name;
        }

        /// <summary>
        /// Delivery baskets are keyed by rarity only, not by their own name, through
        /// GetLocalizationKeyFromBasketRarity.
        /// </summary>
        public string GetLocalizationKeyFoDelivery(string basketID)
        {
            int rarity = _dataManager.DeliveryItemsDB.GetByID(basketID).Rarity;
            return GetLocalizationKeyFromBasketRarity(rarity);
        }

        /// <summary>
        /// KittenCurrency and RealCurrency throw instead of returning a key, so callers must not
        /// pass them. Any other unlisted value returns string.Empty.
        /// </summary>
        public string GetLocalizationKeyForCurrency(Currency currencyType)
        {
            string retVal = String.Empty;
            switch (currencyType)
            {
                case Currency.HC:
                    retVal = "HC_PLURAL";
                    break;
                case Currency.Hearts:
                    retVal = "HEART_PLURAL";
                    break;
                case Currency.KittenCurrency:
                    throw new NotImplementedException("Kitten currency not currently used in game");
                case Currency.RealCurrency:
                    throw new ArgumentException("Can't convert real currency type to localisation key.");
                case Currency.SC:
                    retVal = "FISH_PLURAL";
                    break;
                case Currency.Tokens:
                    retVal = "TOKEN_PLURAL";
                    break;
                case Currency.XP:
                    retVal = "XP_PLURAL";
                    break;
                    
            }

            return retVal;
        }

        /// <summary>
        /// Rarities 0 and 1 and every out-of-range value return the basic key; a rarity of 7 gives
        /// "DELIVERY_BASKET_BASIC".
        /// </summary>
        public string GetLocalizationKeyFromBasketRarity(int rarity)
        {
            switch (rarity)
            {
                case 0:
                    return "DELIVERY_BASKET_BASIC";
                case 1:
                    return "DELIVERY_BASKET_BASIC";
                case 2:
                    return "DELIVERY_BASKET_GOOD";
                case 3:
                    return "DELIVERY_BASKET_GREAT";
                case 4:
                    return "DELIVERY_BASKET_HUGE";
                case 5:
                    return "DELIVERY_BASKET_AMAZING";
                default:
                    return "DELIVERY_BASKET_BASIC";

            }
        }
        
        /// <summary>
        /// The key is the enum member's name in upper case, so renaming a member changes its key.
        /// </summary>
        public string GetLocalizationKeyFromRarity(ItemRarity rarity)
        {
            return rarity.ToString().ToUpper();
        }
        
        /// <summary>
        /// Prefixes the upper-cased member name: a member named Foo gives "COUNTRY_FOO".
        /// </summary>
        public string GetLocalizationKeyFromEthnicity(Ethnicity ethnicity)
        {
            return "COUNTRY_" + ethnicity.ToString().ToUpper();
        }

        /// <summary>
        /// Builds the key from the member name, unlike the trait sprite lookup, which uses the
        /// numeric value.
        /// </summary>
        public string GetLocalizationKeyFromCatTrait(CatTrait trait)
        {
            return "CAT_TRAIT_" + trait.ToString().ToUpper();
        }
        
        /// <summary>
        /// Only three furniture IDs have skeleton paths. For any other ID, the path is just the
        /// folder prefix, and Resources.Load returns null when no SkeletonDataAsset sits at that
        /// path.
        /// </summary>
        public SkeletonDataAsset GetInteractiveFurnitureSkeletonDataAsset(string furnitureID)
        {
            string furniturePath = "Spine/Interactive Furniture/";
            string spineDataAssetPath = string.Empty;
            switch(furnitureID)
            {
                case "FURN_122":
                    spineDataAssetPath = "TV/TV_SkeletonData";
                    break;
                case "FURN_123":
                    spineDataAssetPath = "Box/Box_SkeletonData";
                    break;
                case "FURN_124":
                    spineDataAssetPath = "Butterfly Toy/Butterfly_Toy_SkeletonData";
                    break;
            }
            
            return Resources.Load<SkeletonDataAsset>(string.Format("{0}{1}",furniturePath, spineDataAssetPath));
        }
        
        /// <summary>
        /// Tokens and SC have their own pack types; HC, Hearts and every other currency map to
        /// KittyKash.
        /// </summary>
        public ShopPackType GetShopPackTypeFromCurrency(Currency currency)
        {
            switch (currency)
            {
                case Currency.Tokens:
                    return ShopPackType.Tokens;
                case Currency.SC:
                    return ShopPackType.Fish;
                case Currency.HC:
                case Currency.Hearts:
                default:
                    return ShopPackType.KittyKash;
            }
        }
        
        /// <summary>
        /// Picks one of three routes. A bundle and atlas load a sprite from that atlas. A bundle
        /// alone loads a standalone asset named spriteName. No bundle uses Resources.Load
        /// synchronously, ignoring atlasName and calling back before return.
        /// </summary>
        public void GetSpriteFromResourcesOrBundle(string bundleId, string atlasName, string spriteName, System.Action<Sprite> onLoadAction)
        {
            if (!string.IsNullOrEmpty(bundleId))
            {
                if (!string.IsNullOrEmpty(atlasName))
                {
                    _assetBundleManager.GetSpriteFromAtlasAsync(bundleId, atlasName, spriteName, onLoadAction);
                }
                else
                {
                    _assetBundleManager.GetAssetFromBundleAsync(bundleId, spriteName,onLoadAction);
                }

            }
            else
            {
                onLoadAction(Resources.Load<Sprite>(spriteName));
            }
        }
        
        /// <summary>
        /// Assigns whatever arrives, including null, to the target Image, without activating it.
        /// </summary>
        public void GetSpriteFromResourcesOrBundleIntoImage(string bundleId, string atlasName, string spriteName, Image targetImage)
        {
            GetSpriteFromResourcesOrBundle(bundleId, atlasName, spriteName, delegate (Sprite sprite)
            {
                targetImage.sprite = sprite;
            });
        }
    }
}
