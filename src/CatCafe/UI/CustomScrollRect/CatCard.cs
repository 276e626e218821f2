using CatCafe.Behaviours;
using CatCafe.Localization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;
using CatCafe.Instances;
using CatCafe.Data;
using CatCafe.Enums;
using Runaway.Extensions;
using CatCafe.Managers;

namespace CatCafe.UI.CustomScrollRect
{
    /// <summary>
    /// Scroll card for a cat, showing upgrade progress; dragging it out drops the cat into the
    /// world.
    /// </summary>
    public class CatCard : ScrollRectCard
    {
        public class Factory : Factory<CatCard>
        {
            [Inject]
            public void Initialise()
            {
                
            }
            
            public new CatCard Create(ItemInstance itemInstance)
            {
                // Zenject's base Create is hidden by `new`; the instance must be assigned here
                // before Start reads it.
                var card = base.Create();
                card.ItemInstance = itemInstance;
                return card;
            }
        }

        private Image _portrait;
        private Image _bgOutline;
        private Image _trait;
        private Text _levelText;
        private Text _nameText;
        private LocalizedText _localizedName;
        private Transform _matchHolder;
        private Image _match1;
        private Image _match2;
        private Image _match3;
        private CatManager _catManager;
        private WorldManager _worldManager;
        private DataManager _dataManager;
        private ResourceManager _resourceManager;
        private HintsManager _hintsManager;

        [Inject]
        private void Initialise(CatManager catManager, WorldManager worldManager, DataManager dataManager,
            ResourceManager resourceManager, HintsManager hintsManager)
        {
            _catManager = catManager;
            _worldManager = worldManager;
            _dataManager = dataManager;
            _resourceManager = resourceManager;
            _hintsManager = hintsManager;
            
            // Set on injection, which runs before Start, so the drag-out sound is ready.
            soundEventDragOut = AudioEvent.TakeOutCat;
        }

        public override void RemoveCard(PointerEventData data)
        {
            // Hides the card before the cat is picked up, so the scroll view relayouts while the
            // drag moves to the cat.
            base.RemoveCard();
            PickUpCat(data);
        }
        
        public void PickUpCat(PointerEventData data)
        {
            GetCat(data);
            // Picking up a cat completes the drag hint.
            _hintsManager.DragHint.Hide();
        }

        protected override void Start()
        {
            base.Start();
            
            // Child paths must match the prefab's hierarchy or these lookups fail.
            _portrait = base.transform.SearchForNamedChild<Image>("CardHolder/Portrait");
            _trait = base.transform.SearchForNamedChild<Image>("CardHolder/TraitAndLevelHolder/Trait/Trait1");
            _bgOutline = base.transform.SearchForNamedChild<Image>("CardHolder/BGOutline");
            _levelText = base.transform.SearchForNamedChild<Text>("CardHolder/TraitAndLevelHolder/LevelHolder/Level/LevelText");
            _nameText = base.transform.SearchForNamedChild<Text>("CardHolder/Name/NameText");
            _localizedName = _nameText.GetComponent<LocalizedText>();
            _matchHolder = base.transform.SearchForNamedChild("DetailBarHolder");
            _match1 = _matchHolder.SearchForNamedChild<Image>("Match1");
            _match2 = _matchHolder.SearchForNamedChild<Image>("Match2");
            _match3 = _matchHolder.SearchForNamedChild<Image>("Match3");
            
            RefreshCardFields();
        }

        public override void RefreshCardFields()
        {
            base.RefreshCardFields();
            // Cards of this type always hold a CatInstance.
            CatInstance instance = (CatInstance) ItemInstance;
            //hide card if query instance is level 0
            if (instance.Level == 0)
            {
                // Level 0 cats stay hidden; later fields are not updated for them.
                gameObject.SetActive(false);
                return;
            }

            // Portrait shows black until the async sprite loads.
            _portrait.color = Color.black;
            CatItemData catItemData = _dataManager.CatsDB.GetByID(ItemInstance.ItemID);
            _resourceManager.GetCatPortraitAsync(catItemData.ResourceTag, (sprite) =>
            {
                _portrait.color = Color.white;
                _portrait.sprite = sprite;
                _portrait.SetNativeSize();
                // Scale set after SetNativeSize, which resets the size to the sprite's pixel
                // dimensions.
                _portrait.transform.localScale = new Vector3(0.55f, 0.55f, 1f);
            });
            _bgOutline.color = ColourReference.GetColourFromItemRarity(catItemData.Rarity);
            _levelText.text = instance.Level.ToString();
            _resourceManager.GetSpriteFromCatTraitIntoImage(catItemData.Traits[0], _trait);
            _localizedName.SetKeyAndUpdate(catItemData.Name);

            var itemRequirement = _catManager.GetItemRequirementsToUpgradeForCatInstance(instance);
            int itemReqCount = itemRequirement.Count;

            //Check if Item Requirements fulfilled
            for (int i = itemReqCount-1; i >= 0; i--)
            {
                // Index 1 drives the second bar; every other index writes the first, so with three
                // or more requirements index 0 wins, being processed last.
                string itemId = itemRequirement[i].id;
                long inventoryAmt = _worldManager.GetInventory().GetItemAmount(itemId);
                long amountReq = itemRequirement[i].amount;
                if(i == 1)
                {
                    //if requirement fulfilled, set match bar to completed.
                    if (inventoryAmt >= amountReq)
                    {
                        _match2.color = ColourReference.GetColour(ColourEnum.CompleteBar);
                    }
                    else
                    {
                        _match2.color = ColourReference.GetColour(ColourEnum.IncompleteBar);
                    }
                    // A zero requirement makes this divide by zero.
                    float fill = Mathf.Clamp01((float)inventoryAmt / amountReq); // amount of item in inventory / amount needed
                    // Maps progress 0..1 onto the 0.36–0.64 slice of a shared radial fill; half
                    // done gives 0.5. Progress is clamped so it stays within the slice.
                    fill = fill * 0.28f + 0.36f; // sets fill bounds for second bar
                    _match2.fillAmount = fill;
                    continue;
                }
                else
                {
                    //if requirement fulfilled, set match bar to completed.
                    if (inventoryAmt >= amountReq)
                    {
                        _match1.color = ColourReference.GetColour(ColourEnum.CompleteBar);
                    }
                    else
                    {
                        _match1.color = ColourReference.GetColour(ColourEnum.IncompleteBar);
                    }
                    float fill = Mathf.Clamp01((float)inventoryAmt / amountReq); // amount of item in inventory / amount needed
                    // First bar spans 0–0.31; half done gives 0.155.
                    fill *= 0.31f; // sets fill bounds for first bar
                    _match1.fillAmount = fill;
                    continue;
                }
            }
            //Check if heart requirement fulfilled
            long hearts = instance._heartsForLevel;
            long heartReq = _catManager.GetHeartRequirementsToUpgradeForRarityAndLevel(catItemData.Rarity, instance.Level); // gets the heart requirements for the cat's level and rarity
            // Integers are cast to float so the ratio keeps its fraction.
            float heartFill = ((float)hearts / (float)heartReq);
            // Heart bar spans 0.68–1.0; half done gives 0.84.
            _match3.fillAmount = heartFill * 0.32f + 0.68f; // sets fill bounds for heart bar
            if (hearts >= heartReq)
            {
                //if requirement fulfilled, set heart bar to completed
                _match3.color = ColourReference.GetColour(ColourEnum.HeartPink);
            }
            else
            {
                //if requirement not fulfilled, set heart bar to incomplete
                _match3.color = ColourReference.GetColour(ColourEnum.IncompleteBar);
            }
        }

        private void GetCat(PointerEventData data)
        {       
            // A cat already in the world is picked up where it is; otherwise it is spawned first
            // so Behaviour exists.
            if (ItemInstance.IsInWorld)
            {
                CatBehaviour behaviour = (CatBehaviour) ItemInstance.Behaviour;
                behaviour.PickUp(data, this);
            }
            else
            {
                _catManager.CreateCatInWorldFromInstance((CatInstance) ItemInstance);
                CatBehaviour behaviour = (CatBehaviour) ItemInstance.Behaviour;
                behaviour.PickUp(data, this);
                // Only a newly spawned cat meows.
                behaviour.Meow();
            }
        }
    }
}
