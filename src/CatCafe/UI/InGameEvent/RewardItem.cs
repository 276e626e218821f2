/*
 * One row of the event reward list: a reward label, a background and a claim button. The nested
 * factory creates the row, parents it and initialises the first CustomButton found under it with
 * the input blocker and audio services. Awake looks up the named children and sets default
 * colours, and Start registers ClaimClick on the claim button. The panel then fills the label
 * through SetupWithReward and picks a state with one of the Mark methods. A click passes this row
 * and the completion flag to whatever is attached to OnClaimButtonClicked.
 */
using UnityEngine;
using Zenject;
using UnityEngine.UI;
using Runaway.Extensions;
using CatCafe.UI.UIButton;
using CatCafe.Managers;
using CatCafe.Instances;

namespace CatCafe.UI.InGameEvent
{

    public class RewardItem : MonoBehaviour
    {
        public class Factory : Zenject.Factory<RewardItem>
        {
            InputBlockerManager _inputBlockerManager;
            private AudioManager _audioManager;

            #region UNITY
            [Inject]
            public void Initialize(InputBlockerManager inputBlockerManager, AudioManager audioManager)
            {
                _inputBlockerManager = inputBlockerManager;
                _audioManager = audioManager;
            }

            public RewardItem Create(Transform parentTransform)
            {

                RewardItem reward = base.Create();
                // False keeps the prefab's local layout values under the new parent.
                reward.transform.SetParent(parentTransform, false);

                CustomButton claimButton = reward.GetComponentInChildren<CustomButton>();
                claimButton.Initialise(_inputBlockerManager, _audioManager);

                return reward;
            }
            #endregion
        }

        #region VARIABLES
        public delegate void ClaimButtonClickedHandler(RewardItem reward, bool isSuccessivePlaythrough);

        /// <summary>
        /// A plain delegate field invoked without a null check in ClaimClick, so a handler must be
        /// attached before the button can be clicked.
        /// </summary>
        public ClaimButtonClickedHandler OnClaimButtonClicked;

        private Text _rewardLabel;
        private Image _bg;

        private Transform _claimButtonRoot;
        private CustomButton _claimButton;
        private Text _claimButtonText;
        public Color ClaimedTextColor;
        /// <summary>
        /// Evaluated when the component is constructed; MarkClaimable and MarkUnclaimable restore
        /// the label to this colour.
        /// </summary>
        private Color _defaultTextColor = ColourReference.GetColour(ColourEnum.BrownColourText);

        /// <summary>
        /// Tier index set by the panel; claim handling uses it to check and grant that tier.
        /// </summary>
        public int RewardIndex;

        private LayoutElement _layoutElement;
        #region CACHE
        private IGEventManager _igEventManager;

        //local
        private LocalizationManager _localizationManager = null;
        private DataManager _dataManager = null;
        private ResourceManager _resourceManager = null;
        #endregion
        #endregion

        #region UNITY
        void Awake()
        {
            GetReferences();
            SetInitialColors();
        }
        [Inject]
        void Initialize(IGEventManager iGEventManager, LocalizationManager localizationManager, DataManager dataManager, ResourceManager resourceManager)
        {
            _igEventManager = iGEventManager;
            _localizationManager = localizationManager;
            _dataManager = dataManager;
            _resourceManager = resourceManager;
        }
        // Use this for initialization
        void Start()
        {
            // Registered in Start, after Awake's GetReferences has found the button.
            _claimButton.RegisterEvent(ClaimClick);
        }

        void SetInitialColors()
        {
            _rewardLabel.color = _claimButtonText.color = _defaultTextColor;
        }

        void GetReferences()
        {
            _rewardLabel = transform.SearchForNamedChild<Text>("RewardDescription");
            _bg = transform.SearchForNamedChild<Image>("BG");
            _claimButtonRoot = transform.SearchForNamedChild("ClaimButton");
            _claimButton = _claimButtonRoot.SearchForNamedChild<CustomButton>("ButtonBacking");
            _claimButtonText = _claimButtonRoot.SearchForNamedChild<Text>("ButtonText");
            _layoutElement = GetComponent<LayoutElement>();
        }

        #endregion

        #region LOGIC
        public void ClaimClick()
        {
            //differentiate between first playthrough rewards and successive playthrough rewards
            bool isSuccessivePlaythrough = _igEventManager.NumCompletions > 0;
            OnClaimButtonClicked(this, isSuccessivePlaythrough);
        }

        public void SetupWithReward(DeliveryInstance deliveryInstance)
        {
            // Placeholder text; each branch below overwrites it.
            _rewardLabel.text = "Good Basket";
            string deliveryID = deliveryInstance.DeliveryID;

            // FURN is tested first, so an ID containing both FURN and CAT is treated as furniture;
            // IDs with neither are treated as baskets.
            if (deliveryID.Contains("FURN"))
            {
                string itemName = _dataManager.FurnitureDB.GetByID(deliveryID).Name;
                _rewardLabel.text = _localizationManager.GetString(itemName);
            }
            else if (deliveryID.Contains("CAT"))
            {
                _rewardLabel.text = _localizationManager.GetString(_dataManager.CatsDB.GetByID(deliveryID).Name);
            }
            else //this is a basket 
            {
                // The basket's rarity value is turned into a localisation key, then into display
                // text.
                int basketRarity = deliveryInstance.DeliveryItemData.Rarity;
                string basketRarityLocalizationKey = _resourceManager.GetLocalizationKeyFromBasketRarity(basketRarity);
                _rewardLabel.text = _localizationManager.GetString(basketRarityLocalizationKey);
            }
        }

        /// <summary>
        /// MarkClaimed and MarkUnclaimable both hide the background and button and differ only in
        /// label colour; MarkClaimable is the only state that shows the button.
        /// </summary>
        public void MarkClaimed()
        {
            _bg.gameObject.SetActive(false);
            _rewardLabel.color = ClaimedTextColor;
            _claimButtonRoot.gameObject.SetActive(false);
        }

        public void MarkUnclaimable()
        {
            _bg.gameObject.SetActive(false);
            _rewardLabel.color = _defaultTextColor;
            _claimButtonRoot.gameObject.SetActive(false);
        }

        public void MarkClaimable()
        {
            _bg.gameObject.SetActive(true);
            _rewardLabel.color = _defaultTextColor;
            _claimButtonRoot.gameObject.SetActive(true);
        }

        public void SetAsLastReward()
        {
            // Gives the final row a larger minimum height in the layout.
            _layoutElement.minHeight = 115;
        }
        #endregion

    }

}
