/*
 * Shows one daily-delivery reward as a card: a currency amount, a cat upgrade item or a cat. The
 * nested Factory builds the card through Zenject and stores the reward and its amount in private
 * fields. Unity runs Start after Create has returned, and Start then picks one of three display
 * methods from those fields, preferring an item, then a cat, then a currency. Awake must run
 * before any display method, because each of them writes to child widgets that Awake looks up by
 * name. ShowMultiple is called separately to reveal and animate an "x" multiplier label.
 */
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Localization;
using CatCafe.Managers;
using DG.Tweening;
using Runaway.Extensions;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CatCafe.UI.Delivery
{
    //Creates a card to display a reward from the daily delivery in the UI
    public class DeliveryRewardCard : MonoBehaviour
    {
        /// <summary>
        /// Set by the display methods: CatUpgradeItem for items, and SC, FC and HC for the SC,
        /// Tokens and HC currencies, with Tokens mapping to FC.
        /// </summary>
        public ItemType ItemType;
        /// <summary>
        /// Seconds for the multiplier scale-in and for the coroutine's wait; the punch rotation
        /// runs for three times this value.
        /// </summary>
        public float MultiplierAnimateInTime = 0.5f;

        private DataManager _dataManager;
        private IGEventManager _igEventManager;
        private ResourceManager _resourceManager;

        private Image _rewardIcon;

        private Text _numberOfRewardsText;
        private Image _numberOfRewardsImage;

        private Text _catLevelText;
        private Image _catLevelImage;

        private Image _catTraitImage;

        private Image _cardsNeededBarBGImage;
        private Image _cardsNeededBarImage;
        private Text _cardsNeededText;

        private Text _nameText;
        private LocalizedText _localizedName;
        private Image _border;

        private Image _amountInner;

        private GameObject _catTraitImageBG;
        private Image _catLevelImageBG;

        private Text _multipleText;
        private Outline _multipleOutline;

        /// <summary>
        /// Reward data written by the Factory before Start. Whichever of _item and _catInstance is
        /// non-null decides how the card is drawn, and _currency is used only when both are null.
        /// </summary>
        private CatInstance _catInstance;
        private int _amount;
        private Currency _currency;
        private CatUpgradeItemData _item;

        private AudioManager _audioManager;

        private Sprite _eventSprite;

        /// <summary>
        /// Zenject calls this with the managers that the display methods and the multiplier
        /// animation use.
        /// </summary>
        [Inject]
        public void Initialise(DataManager dataManager,
        ResourceManager resourceManager,
        AudioManager audioManager,
        IGEventManager igEventManager)
        {
            _dataManager = dataManager;
            _resourceManager = resourceManager;
            _audioManager = audioManager;
            _igEventManager = igEventManager;
        }

        /// <summary>
        /// Several lookups search under an earlier result, for example CatLevelText inside
        /// CatLevelImage inside CatLevelImageBG, so the prefab must keep this nesting and these
        /// child names.
        /// </summary>
        private void Awake()
        {
            _rewardIcon = transform.SearchForNamedChild<Image>("RewardIcon", false);
            _numberOfRewardsImage = transform.SearchForNamedChild<Image>("NumberOfRewardsImage", false);
            _amountInner = _numberOfRewardsImage.transform.SearchForNamedChild<Image>("NumberOfRewardsInner", false);
            _numberOfRewardsText = _numberOfRewardsImage.transform.SearchForNamedChild<Text>("NumberOfRewardsText", false);

            _catLevelImageBG = transform.SearchForNamedChild<Image>("CatLevelImageBG", false);
            _catLevelImage = _catLevelImageBG.transform.SearchForNamedChild<Image>("CatLevelImage", false);
            _catLevelText = _catLevelImage.transform.SearchForNamedChild<Text>("CatLevelText", false);

            _catTraitImageBG = transform.SearchForNamedChild("CatTraitImageBG", false).gameObject;
            _catTraitImage = _catTraitImageBG.transform.SearchForNamedChild<Image>("CatTraitImage", false);

            _border = transform.SearchForNamedChild<Image>("BG/Border", false);

            _nameText = transform.SearchForNamedChild<Text>("NameImage/NameText", false);
            _localizedName = _nameText.GetComponent<LocalizedText>();

            _cardsNeededBarBGImage = transform.SearchForNamedChild<Image>("CardsNeededBGImage", false);
            _cardsNeededBarImage = transform.SearchForNamedChild<Image>("CardsNeededBarImage", false);
            _cardsNeededText = transform.SearchForNamedChild<Text>("CardsNeededText", false);

            _multipleText = transform.SearchForNamedChild<Text>("MultiplierText", false);
            // The outline is tinted only by DisplayItem, to match the item's rarity colour.
            _multipleOutline = _multipleText.GetComponent<Outline>();
        }

        // Use this for initialization
        private void Start()
        {
            // Runs once. An item wins over a cat, and a card with neither shows _currency, which
            // holds the enum's default value if the Factory never set it.
            if (_item != null)
            {
                DisplayItem();
            }
            else if (_catInstance != null)
            {
                DisplayCat();
            }
            else
            {
                DisplayCurrency();
            }
        }

        /// <summary>
        /// Builds the label as "x" plus the number, so 3 gives "x3", then starts the scale-in
        /// animation.
        /// </summary>
        public void ShowMultiple(int multiple)
        {
            _multipleText.gameObject.SetActive(true);
            _multipleText.text = "x" + multiple;

            StartCoroutine(DoAnimateInMultiplier());
        }

        /// <summary>
        /// Sets the name key, icon and ItemType from _currency, then hides the cat level, trait and
        /// cards-needed widgets and uses the brown text colour for the border and the amount
        /// background.
        /// </summary>
        private void DisplayCurrency()
        {
            _numberOfRewardsText.text = _amount.ToString();
            // The two if-chains are independent: SC or Tokens matches the first and HC or
            // EventCurrency matches the second, so any other value sets only the amount text.
            if (_currency == Currency.SC)
            {
                ItemType = ItemType.SC;
                _localizedName.SetKeyAndUpdate("FISH");
                _rewardIcon.sprite = _resourceManager.GetSpriteFromCurrency(Currency.SC);
            }
            else if (_currency == Currency.Tokens)
            {
                ItemType = ItemType.FC;
                _localizedName.SetKeyAndUpdate("TOKEN");
                _rewardIcon.sprite = _resourceManager.GetSpriteFromCurrency(Currency.Tokens);
            }

            if (_currency == Currency.HC)
            {
                ItemType = ItemType.HC;
                _localizedName.SetKeyAndUpdate("HC");
                _rewardIcon.sprite = _resourceManager.GetSpriteFromCurrency(Currency.HC);
            }
            else if (_currency == Currency.EventCurrency)
            {
                // The event currency's name key is read from the active event, so an event must be
                // active when such a card starts.
                _localizedName.SetKeyAndUpdate(_igEventManager.ActiveIGEvent.EventCurrencyName);
                _rewardIcon.sprite = _resourceManager.GetSpriteFromCurrency(Currency.EventCurrency);
            }

            // All three display methods give the icon this same 75 by 100 size, whether the sprite
            // is a currency, an item or a cat portrait.
            _rewardIcon.rectTransform.sizeDelta = new Vector2(75f, 100f);

            _catLevelImage.gameObject.SetActive(false);
            _catLevelImage.transform.parent.gameObject.SetActive(false);
            _catLevelText.gameObject.SetActive(false);
            _catTraitImage.transform.parent.gameObject.SetActive(false);
            _catTraitImage.gameObject.SetActive(false);
            _cardsNeededBarImage.gameObject.SetActive(false);
            _cardsNeededBarBGImage.gameObject.SetActive(false);
            _cardsNeededText.gameObject.SetActive(false);
            _border.color = ColourReference.GetColour(ColourEnum.BrownColourText);
            _amountInner.color = ColourReference.GetColour(ColourEnum.BrownColourText);

            _catTraitImageBG.SetActive(false);
        }

        /// <summary>
        /// Shows an upgrade item with its name, icon and amount, hides every cat-only widget and
        /// colours the card by the item's rarity.
        /// </summary>
        private void DisplayItem()
        {
            ItemType = ItemType.CatUpgradeItem;
            _numberOfRewardsText.text = _amount.ToString();

            _catLevelImage.gameObject.SetActive(false);
            _catLevelImage.transform.parent.gameObject.SetActive(false);
            _catLevelText.gameObject.SetActive(false);
            _catTraitImage.transform.parent.gameObject.SetActive(false);
            _catTraitImage.gameObject.SetActive(false);

            _localizedName.SetKeyAndUpdate(_item.Name);
            _cardsNeededBarImage.gameObject.SetActive(false);
            _cardsNeededBarBGImage.gameObject.SetActive(false);
            _cardsNeededText.gameObject.SetActive(false);

            _rewardIcon.sprite = _resourceManager.GetSpriteFromUpgradeItemID(_item.ID);
            _rewardIcon.rectTransform.sizeDelta = new Vector2(75f, 100f);

            Color colour;

            // Common items use the brown text colour instead of a rarity colour; every other
            // rarity takes its colour from ColourReference.
            if (_item.Rarity == ItemRarity.Common)
            {
                colour = ColourReference.GetColour(ColourEnum.BrownColourText);
            }
            else
            {
                colour = ColourReference.GetColourFromItemRarity(_item.Rarity);
            }

            _border.color = colour;
            _amountInner.color = colour;
            _multipleOutline.effectColor = colour;
        }

        /// <summary>
        /// Looks up the cat's static data by the instance's ItemID, loads its portrait into the
        /// icon and shows the level and trait badges that the other two displays hide.
        /// </summary>
        private void DisplayCat()
        {
            CatItemData cat = _dataManager.CatsDB.GetByID(_catInstance.ItemID);
            _numberOfRewardsText.text = _amount.ToString();
            _resourceManager.GetCatPortraitIntoImage(cat.ResourceTag, _rewardIcon);
            _rewardIcon.rectTransform.sizeDelta = new Vector2(75f, 100f);

            _catLevelImage.gameObject.SetActive(true);
            _catLevelImage.transform.parent.gameObject.SetActive(true);
            _catLevelText.gameObject.SetActive(true);
            // The level comes from the instance rather than the database entry.
            _catLevelText.text = _catInstance.Level.ToString();

            _catTraitImage.transform.parent.gameObject.SetActive(true);
            _catTraitImage.gameObject.SetActive(true);
            // Only the first trait gets a badge, so every cat in CatsDB that can be a reward needs
            // at least one trait.
            _resourceManager.GetSpriteFromCatTraitIntoImage(cat.Traits[0], _catTraitImage);

            _localizedName.SetKeyAndUpdate(cat.Name);
            _cardsNeededBarImage.gameObject.SetActive(false);
            _cardsNeededBarBGImage.gameObject.SetActive(false);
            _cardsNeededText.gameObject.SetActive(false);

            Color colour;

            // Same rarity rule as items: Common is brown and every other rarity uses its own
            // colour.
            if (cat.Rarity == ItemRarity.Common)
            {
                colour = ColourReference.GetColour(ColourEnum.BrownColourText);
            }
            else
            {
                colour = ColourReference.GetColourFromItemRarity(cat.Rarity);
            }

            _border.color = colour;
            _amountInner.color = colour;
        }

        /// <summary>
        /// Join starts both tweens together: the label grows from zero while a 15 degree punch
        /// about the z axis shakes it. With the default 0.5 s, the scale and the coroutine both end
        /// at 0.5 s, while the rotation keeps going until 1.5 s.
        /// </summary>
        public IEnumerator DoAnimateInMultiplier()
        {
            _multipleText.transform.localScale = Vector3.zero;
            _audioManager.PlaySFX(AudioEvent.CollectHearts);
            Sequence sequence = DOTween.Sequence();
            sequence.Join(_multipleText.transform.DOScale(1f, MultiplierAnimateInTime).SetEase(Ease.OutQuint));
            // The arguments 10 and 1 are the punch's vibrato and elasticity.
            sequence.Join(_multipleText.transform.DOPunchRotation(new Vector3(0f, 0f, 15f), MultiplierAnimateInTime * 3f, 10, 1f).SetEase(Ease.Linear));
            yield return new WaitForSeconds(MultiplierAnimateInTime);
        }

        //sets up the factory and creates a refernce to it so it can be created elsewhere
        public class Factory : Factory<DeliveryRewardCard>
        {
            [Inject]
            public void Initialise()
            {
            }

            /// <summary>
            /// Each overload calls the base Create, which lets Zenject build and inject the card,
            /// then stores the reward in the card's private fields. The nested class can write
            /// those fields because it sits inside DeliveryRewardCard.
            /// </summary>
            public DeliveryRewardCard Create(CatInstance catInstance, int amount)
            {
                DeliveryRewardCard deliveryRewardCard = Create();
                deliveryRewardCard._catInstance = catInstance;
                deliveryRewardCard._amount = amount;
                return deliveryRewardCard;
            }

            /// <summary>
            /// The card built here shows a currency because _item and _catInstance stay null.
            /// </summary>
            public DeliveryRewardCard Create(Currency currency, int amount)
            {
                DeliveryRewardCard deliveryRewardCard = Create();
                deliveryRewardCard._currency = currency;
                deliveryRewardCard._amount = amount;
                return deliveryRewardCard;
            }

            /// <summary>
            /// The card built here shows an item, and _item takes precedence in Start.
            /// </summary>
            public DeliveryRewardCard Create(CatUpgradeItemData item, int amount)
            {
                DeliveryRewardCard deliveryRewardCard = Create();
                deliveryRewardCard._item = item;
                deliveryRewardCard._amount = amount;
                return deliveryRewardCard;
            }
        }
    }
}
