/*
 * Fills in and places a tooltip that describes one currency. ShowTooltip records the currency,
 * moves the tooltip near a world position and keeps it inside the camera's horizontal view, plays
 * the base Tooltip show effect, and then fills one of two layouts. The default layout has an icon,
 * a title and two or three localized points. The XP layout has the level, XP progress and
 * next-level rewards. Awake must run first, because it finds every widget by name path, and Start
 * then tints the point text. Reward images may load later: each displayable reports through an
 * event, and RewardFinishedLoadingImage fills the slot matching its index.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using Runaway.Extensions;

using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Localization;
using CatCafe.Managers;


namespace CatCafe.UI.ToolTip {
    public class CurrencyTooltip : Tooltip {
        #region Public fields
        /// <summary>
        /// Set by ShowTooltip to the currency currently being described.
        /// </summary>
        public Currency CurrentCurrency;

        public Image CurrencyIcon;
        public Text Title;
        LocalizedText _localizedTitle;

        public Text Point1;
        LocalizedText _localizedPoint1;
        Text _bulletPoint1;
        public Text Point2;
        LocalizedText _localizedPoint2;
        Text _bulletPoint2;
        public Text Point3;
        LocalizedText _localizedPoint3;
        Text _bulletPoint3;
        public string BulletPoint;

        public Image BG;

        public Text NextLevelLabel;
        LocalizedText _localizedNextLevel;

        public Text LevelLabel;
        LocalizedText _localizedLevelLabel;

        public Text XPLabel;
        LocalizedText _localizedXPLabel;

        public Image RewardImage1;
        public Image RewardImage2;
        public Image RewardImage3;
        /// <summary>
        /// Rebuilt in Awake in slot order, so a reward displayable's Index (0 to 2) selects its
        /// icon here.
        /// </summary>
        public List<Image> RewardImages = new List<Image>();

        public Text RewardText1;
        LocalizedText _localizedReward1;
        public Text RewardText2;
        LocalizedText _localizedReward2;
        public Text RewardText3;
        LocalizedText _localizedReward3;

        List<LocalizedText> _localizedRewards = new List<LocalizedText>();
        List<PlayerLevelUpRewardDisplayable> _displayableRewards = new List<PlayerLevelUpRewardDisplayable>();

        /// <summary>
        /// The two alternative body layouts; UseXPFormat keeps exactly one of them active.
        /// </summary>
        Transform _defaultFormat, _XPFormat;

        /// <summary>
        /// Added to the requested world position before clamping, so the default lifts the tooltip
        /// 1.4 world units above the point.
        /// </summary>
        public Vector2 Offset = new Vector2 (0f, 1.4f);
        #endregion

        #region Public methods
        /// <summary>
        /// The clamp runs before the content switch, so it uses whatever rect width the tooltip has
        /// at that moment.
        /// </summary>
        public void ShowTooltip (Currency currency, Vector2 position) {
            CurrentCurrency = currency;

            PositionTooltip (position);
            DoShowTooltipEffect ();

            switch (currency) {
                case Currency.Hearts:
                ShowTooltipForHearts ();
                break;
                case Currency.Tokens:
                ShowTooltipForTokens ();
                break;
                case Currency.HC:
                ShowTooltipForHC ();
                break;
                case Currency.SC:
                ShowTooltipForSC ();
                break;
                case Currency.XP:
                ShowTooltipForXP ();
                break;
                // A currency without a case is still moved and shown, but keeps whatever content
                // was last written.
                default:
                break;
            }
        }

        #endregion

        #region Unity lifecycle
        /// <summary>
        /// Every widget is looked up by name path under this transform, so names such as
        /// "Point1/Text" must match the prefab hierarchy.
        /// </summary>
        void Awake () {
            BG = transform.SearchForNamedChild<Image>("BG");

            var bodyXPRoot = transform.SearchForNamedChild("Body");
            _defaultFormat = bodyXPRoot.SearchForNamedChild ("DefaultFormat");
            _XPFormat = bodyXPRoot.SearchForNamedChild ("XPFormat");

            Title = _defaultFormat.SearchForNamedChild<Text> ("Title");
            _localizedTitle = Title.GetComponent<LocalizedText> ();
            CurrencyIcon = _defaultFormat.SearchForNamedChild<Image> ("CurrencyIcon");

            // BODY/Default
            var pointRoot = _defaultFormat.SearchForNamedChild ("DescriptionRoot");
            Point1 = pointRoot.SearchForNamedChild<Text> ("Point1/Text");
            _localizedPoint1 = Point1.GetComponent<LocalizedText> ();
            _bulletPoint1 = pointRoot.SearchForNamedChild<Text> ("Point1/BulletPoint");
            Point2 = pointRoot.SearchForNamedChild<Text> ("Point2/Text");
            _localizedPoint2 = Point2.GetComponent<LocalizedText> ();
            _bulletPoint2 = pointRoot.SearchForNamedChild<Text> ("Point2/BulletPoint");
            Point3 = pointRoot.SearchForNamedChild<Text> ("Point3/Text");
            _localizedPoint3 = Point3.GetComponent<LocalizedText> ();
            _bulletPoint3 = pointRoot.SearchForNamedChild<Text> ("Point3/BulletPoint");
            // Replaces any value assigned in the inspector.
            BulletPoint = "•";

            // BODY/XPFormat
            LevelLabel = _XPFormat.SearchForNamedChild<Text> ("LevelText");
            _localizedLevelLabel = LevelLabel.GetComponent<LocalizedText> ();

            XPLabel = _XPFormat.SearchForNamedChild<Text> ("XPText");
            _localizedXPLabel = XPLabel.GetComponent<LocalizedText> ();

            NextLevelLabel = _XPFormat.SearchForNamedChild<Text> ("NextLevel");
            _localizedNextLevel = NextLevelLabel.GetComponent<LocalizedText> ();

            var rewardIcon1It = _XPFormat.SearchForNamedChild ("RewardIcon1");
            var rewardIcon2It = _XPFormat.SearchForNamedChild ("RewardIcon2");
            var rewardIcon3It = _XPFormat.SearchForNamedChild ("RewardIcon3");

            RewardImage1 = rewardIcon1It.SearchForNamedChild<Image> ("Image");
            RewardImage2 = rewardIcon2It.SearchForNamedChild<Image> ("Image");
            RewardImage3 = rewardIcon3It.SearchForNamedChild<Image> ("Image");
            // Index 0 to 2 of this list lines up with _localizedRewards built below.
            RewardImages = new List<Image> { RewardImage1, RewardImage2, RewardImage3 };

            RewardText1 = rewardIcon1It.SearchForNamedChild<Text> ("Text");
            _localizedReward1 = RewardText1.GetComponent<LocalizedText> ();
            RewardText2 = rewardIcon2It.SearchForNamedChild<Text> ("Text");
            _localizedReward2 = RewardText2.GetComponent<LocalizedText> ();
            RewardText3 = rewardIcon3It.SearchForNamedChild<Text> ("Text");
            _localizedReward3 = RewardText3.GetComponent<LocalizedText> ();
            _localizedRewards = new List<LocalizedText> { _localizedReward1, _localizedReward2, _localizedReward3 };
        }

        /// <summary>
        /// Runs after Awake has located the texts, tinting all three points and their bullets once
        /// with the same colour.
        /// </summary>
        void Start () {
            var bulletPoints = new List<Text> { _bulletPoint1, _bulletPoint2, _bulletPoint3 };
            var withinLimitColour = ColourReference.GetColour (ColourEnum.BrownColourText);
            Point1.color = withinLimitColour;
            Point2.color = withinLimitColour;
            Point3.color = withinLimitColour;
            foreach (var item in bulletPoints) {
                item.color = withinLimitColour;
            }
        }
        #endregion

        void ShowTooltipForHearts () {
            UseXPFormat (false);
            _resourceManager.GetCurrencySpriteIntoImage (Currency.Hearts, CurrencyIcon);

            _localizedTitle.SetKeyAndUpdate ("HEART_PLURAL");

            _localizedPoint1.SetKeyAndUpdate ("CURRENCY_TOOLTIP_DEFAULT_HEARTS_POINT1");
            _localizedPoint2.SetKeyAndUpdate ("CURRENCY_TOOLTIP_DEFAULT_HEARTS_POINT2");
            // Hearts is the only currency with a third point, so the row is re-enabled here in
            // case another currency hid it.
            Point3.transform.parent.gameObject.SetActive (true);
            _localizedPoint3.SetKeyAndUpdate ("CURRENCY_TOOLTIP_DEFAULT_HEARTS_POINT3");
        }

        void ShowTooltipForTokens () {
            UseXPFormat (false);
            _resourceManager.GetCurrencySpriteIntoImage (Currency.Tokens, CurrencyIcon);

            _localizedTitle.SetKeyAndUpdate ("TOKEN_PLURAL");
            _localizedPoint1.SetKeyAndUpdate ("CURRENCY_TOOLTIP_DEFAULT_FC_POINT1");
            _localizedPoint2.SetKeyAndUpdate ("CURRENCY_TOOLTIP_DEFAULT_FC_POINT2");
            // Hiding the parent removes the whole third row, bullet included.
            Point3.transform.parent.gameObject.SetActive (false);
        }

        void ShowTooltipForHC () {
            UseXPFormat (false);
            _resourceManager.GetCurrencySpriteIntoImage (Currency.HC, CurrencyIcon);

            _localizedTitle.SetKeyAndUpdate ("HC");
            _localizedPoint1.SetKeyAndUpdate ("CURRENCY_TOOLTIP_DEFAULT_HC_POINT1");
            _localizedPoint2.SetKeyAndUpdate ("CURRENCY_TOOLTIP_DEFAULT_HC_POINT2");
            Point3.transform.parent.gameObject.SetActive (false);
        }

        void ShowTooltipForSC () {
            UseXPFormat (false);
            _resourceManager.GetCurrencySpriteIntoImage (Currency.SC, CurrencyIcon);

            _localizedTitle.SetKeyAndUpdate ("FISH");
            _localizedPoint1.SetKeyAndUpdate ("CURRENCY_TOOLTIP_DEFAULT_SC_POINT1");
            _localizedPoint2.SetKeyAndUpdate ("CURRENCY_TOOLTIP_DEFAULT_SC_POINT2");
            Point3.transform.parent.gameObject.SetActive (false);
        }

        void ShowTooltipForXP () {
            UseXPFormat (true);

            _localizedLevelLabel.SetKeyAndUpdate ("LEVEL");
            var currentPlayerLevel = _worldManager.GetInventory ().Level;
            // SetKeyAndUpdate first resets the text to its localized value, so appending here does
            // not pile up across shows; level 7, for example, adds " 7".
            LevelLabel.text += " " + currentPlayerLevel;

            _localizedXPLabel.SetKeyAndUpdate ("XP");
            // A negative requirement is treated as the maximum level, which shows ": MAX" instead
            // of a progress figure.
            if (_inventoryManager.GetXPRequiredForNextLevel () < 0) {
                XPLabel.text += ": MAX";
            } else {
                // The "n0" format prints whole numbers with culture digit grouping; in en-US,
                // 12500 XP of 20000 reads "12,500 / 20,000".
                XPLabel.text += " " + _worldManager.GetInventory ().XP.ToString ("n0") + " / " + _inventoryManager.GetXPRequiredForNextLevel ().ToString ("n0");
            }

            _localizedNextLevel.SetKeyAndUpdate ("CURRENCY_TOOLTIP_XP_REWARDS_TAG");

            // Levels are stored as strings in this DB, so the next level is matched as text: level
            // 7 looks for "8". When no entry matches, the reward slots are left as they were.
            var nextLevelRewards = _dataManager.PlayerLevelUpRewardsDB.Items.Where (i => i.Level == (currentPlayerLevel + 1).ToString ()).FirstOrDefault ();
            if (nextLevelRewards != null) {
                // Each next-level entry is read at Rewards indices 0, 1 and 2, one per reward
                // slot.
                for (int i = 0; i < 3; i++) {
                    var playerLevelUpReward = new PlayerLevelUpRewardDisplayable (i, _resourceManager, _dataManager);
                    playerLevelUpReward.SetRewardString (nextLevelRewards.Rewards [i]);

                    _displayableRewards.Add (playerLevelUpReward);
                    // Handlers are added after SetRewardString, so a displayable that already
                    // loaded its image inside that call fills its slot here; one still loading
                    // (or with no sprite yet) fills it when it reports.
                    playerLevelUpReward.OnImageFinishedLoading += RewardFinishedLoadingImage;
                    if (playerLevelUpReward.HasLoadedImage && playerLevelUpReward.itemSprite != null)
                        RewardFinishedLoadingImage (playerLevelUpReward);

                }
            }
        }

        /// <summary>
        /// The index picks the slot, and itemDescription is used as the localization key. The
        /// handler unsubscribes whether it is reached by the event or by the direct call in
        /// ShowTooltipForXP, so the event fills a slot at most once for each displayable.
        /// </summary>
        public void RewardFinishedLoadingImage(PlayerLevelUpRewardDisplayable displayable) {
            var index = displayable.Index;
            RewardImages [index].sprite = displayable.itemSprite;
            _localizedRewards [index].SetKeyAndUpdate (displayable.itemDescription);

            displayable.OnImageFinishedLoading -= RewardFinishedLoadingImage;
        }

        #region Private methods
        /// <summary>
        /// Passing true shows only the XP layout, and false shows only the default layout.
        /// </summary>
        void UseXPFormat (bool xpFormat) {
            _XPFormat.gameObject.SetActive (xpFormat);
            _defaultFormat.gameObject.SetActive (!xpFormat);
        }

        /// <summary>
        /// The root transform must carry a Canvas for its scaleFactor. The rect width times
        /// scaleFactor gives a width in screen pixels. That width is turned into viewport units and
        /// halved, giving a half-width measured from rect.position. For example, width 400 at scale
        /// 1.5 is 600 px, which on a 1200 px screen is 0.5 viewport, so the half-width is 0.25.
        /// </summary>
        void PositionTooltip (Vector2 position) {
            var canvas = transform.root.GetComponent<Canvas> ();
            transform.position = position + Offset;
            var cam = Camera.main;
            var rect = this.GetComponent<RectTransform> ();
            var rectSize = rect.rect;
            var widthCanvasProportion = rectSize.width * canvas.scaleFactor;

            var widthInViewport = cam.ScreenToViewportPoint(new Vector2(widthCanvasProportion, 0f))/2f;
            Debug.LogFormat ("XVector viewport {0}", widthInViewport);

            Vector2 viewportPosition = cam.WorldToViewportPoint (rect.position);
            Debug.LogFormat ("Viewport position: {0}", viewportPosition);

            // Only x is clamped, and y keeps its viewport value. Here the centre at 0.9 plus 0.25
            // gives 1.15, past the right edge, so the centre moves to 1 - 0.25 = 0.75.
            if ((viewportPosition + (Vector2)widthInViewport).x > 1f) {
                Debug.Log ("Too far to the right");
                var newViewportPositionY = viewportPosition.y;
                var newViewportPositionX = 1f - widthInViewport.x;
                var newViewportPosition = new Vector2(newViewportPositionX, newViewportPositionY);
                transform.position = cam.ViewportToWorldPoint (newViewportPosition);
                // ViewportToWorldPoint with a zero depth returns a point on the camera's own
                // plane, so z is reset to 0 afterwards.
                transform.position = new Vector3(transform.position.x, transform.position.y, 0f);
            } else if ((viewportPosition - (Vector2)widthInViewport).x < 0f) {
                Debug.Log ("Too far to the left");
				var newViewportPositionY = viewportPosition.y;
				var newViewportPositionX = widthInViewport.x;
				var newViewportPosition = new Vector2(newViewportPositionX, newViewportPositionY);
				transform.position = cam.ViewportToWorldPoint(newViewportPosition);
				transform.position = new Vector3 (transform.position.x, transform.position.y, 0f);
            }
        }
        #endregion
    }
}
