/*
 * A scroll-list card for one furniture item. The Factory assigns the item instance and looks up
 * its data by ID, then Start fills the card. When the card is dragged out of the list, it spawns
 * either a world furniture object or a wall or floor preview, and hands the ongoing drag to that
 * object. Cards whose unlock level the player has not reached are either locked or deactivated,
 * and a locked card ignores drag-end and pointer-up. The card also hides its visuals while it is
 * horizontally off screen.
 */
using CatCafe.Behaviours;
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Localization;
using CatCafe.Managers;
using CatCafe.UI;
using DG.Tweening;
using Runaway.Extensions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace CatCafe.UI.CustomScrollRect
{
  public class FurnitureCard : ScrollRectCard
  {
    private FurnitureManager _furnitureManager;
    private EnvironmentCustomisationManager _environmentCustomisationManager;
    private ResourceManager _resourceManager;
    private Transform _imageRoot;
    private Image _portrait;
    private Transform _quantityRoot;
    private RectTransform _rectTransform;
    private Image _quantityBacking;
    private Text _quantityLabel;
    private Image _border;
    private Camera _mainCamera;
    private Transform _costArea;
    private Text _costLabel;
    private Transform _lockedArea;
    private Image _lockImage;
    private Text _levelUnlockedText;
    private Text _title;
    private LocalizedText _localizedTitle;
    /// <summary>
    /// Set by Factory.Create from the item ID. It must be assigned before Start, because
    /// RefreshCardFields reads it there.
    /// </summary>
    public FurnitureItemData _referencedFurnitureData;
    private InventoryManager _inventoryManager;
    /// <summary>
    /// RefreshCardFields only ever sets this to true. While it is true, drag-end and pointer-up are
    /// ignored and a press clears the container's selection.
    /// </summary>
    public bool LevelLocked;

    [Inject]
    private void Initialise(
      FurnitureManager furnitureManager,
      EnvironmentCustomisationManager environmentCustomisationManager,
      InventoryManager inventoryManager,
      ResourceManager resourceManager)
    {
      this._furnitureManager = furnitureManager;
      this._environmentCustomisationManager = environmentCustomisationManager;
      this._inventoryManager = inventoryManager;
      this._resourceManager = resourceManager;
      // All of these lookups go by child name path, so the card prefab must keep these exact
      // names.
      this._imageRoot = this.transform.SearchForNamedChild("ImageRoot");
      this._portrait = this._imageRoot.SearchForNamedChild<Image>("Portrait");
      this._quantityRoot = this._imageRoot.SearchForNamedChild("Quantity");
      this._rectTransform = this.GetComponent<RectTransform>();
      this._quantityBacking = this._quantityRoot.SearchForNamedChild<Image>("QuantityBacking");
      this._quantityLabel = this._quantityRoot.SearchForNamedChild<Text>("QuantityText");
      this._border = this._imageRoot.SearchForNamedChild<Image>("BG/BorderImage");
      this._mainCamera = Camera.main;
      this._costArea = this._imageRoot.SearchForNamedChild("CostArea");
      this._costLabel = this._costArea.SearchForNamedChild<Text>("CostText");
      this._title = this._imageRoot.SearchForNamedChild<Text>("Title/TitleText");
      this._localizedTitle = this._title.GetComponent<LocalizedText>();
      this._lockedArea = this._imageRoot.SearchForNamedChild("LockedHolder");
      this._lockImage = this._imageRoot.SearchForNamedChild<Image>("LockImage");
      this._levelUnlockedText = this._lockedArea.SearchForNamedChild<Text>("UnlockedLevelText");
      // Sets the sound the base card plays when it is dragged out of the list.
      this.soundEventDragOut = AudioEvent.TakeOutCustomisation;
    }

    private void Update()
    {
      // Gives the card's position in viewport units, where 0 is the left edge and 1 is the right
      // edge.
      float x = this._mainCamera.WorldToViewportPoint(this.transform.position).x;
      // Converts the card's sizeDelta, taken as pixels, into a fraction of the viewport width.
      float cardWidth = this._mainCamera.ScreenToViewportPoint(this._rectTransform.sizeDelta).x;
      // With x = 1.05 and cardWidth = 0.1 the card still overlaps the right edge (1.05 - 0.1 = 0.95) and
      // stays visible.
      this._imageRoot.gameObject.SetActive(!((double) x + (double) cardWidth < 0.0 || (double) x - (double) cardWidth > 1.0));
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
      if (this.LevelLocked)
        return;
      base.OnEndDrag(eventData);
    }

    /// <summary>
    /// The base handles the press first. A locked card then clears the container's current
    /// selection so it does not stay selected.
    /// </summary>
    public override void OnPointerDown(PointerEventData eventData)
    {
      base.OnPointerDown(eventData);
      if (!this.LevelLocked)
        return;
      this._container._currentSelected = null;
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
      if (this.LevelLocked)
        return;
      base.OnPointerUp(eventData);
    }

    public override void OnDrag(PointerEventData eventData) => base.OnDrag(eventData);

    /// <summary>
    /// If the manager can create furniture from this data, it does so with false. Otherwise, only
    /// items with the Standard obtain method are created, with true, and other items spawn nothing.
    /// WorldWall and WorldFloor types go to the environment manager as a preview. Every other type
    /// becomes world furniture. In both cases, the new object takes over the drag through PickUp.
    /// </summary>
    public override void RemoveCard(PointerEventData data)
    {
      this.ResetTransform();
      if (this._furnitureManager.CanCreateFurnitureFromData(this._referencedFurnitureData))
      {
        FurnitureType furnitureType = this._referencedFurnitureData.FurnitureType;
        if (furnitureType == FurnitureType.WorldWall || furnitureType == FurnitureType.WorldFloor)
        {
          this._environmentCustomisationManager.CreateCustomisablePreview(this._referencedFurnitureData, false).PickUp(data, this);
        }
        else
        {
          FurnitureInstance furnitureInWorldFromData = this._furnitureManager.CreateFurnitureInWorldFromData(this._referencedFurnitureData, false);
          ((FurnitureBehaviour) furnitureInWorldFromData.Behaviour).PickUp(data, this);
        }
        // Quantity labels are refreshed only on the first path, where creating the object came
        // from the card's own stock.
        this.RefreshQuantityLabels();
      }
      else
      {
        if (this._referencedFurnitureData.ObtainMethod != FurnitureObtainMethod.Standard)
          return;
        FurnitureType furnitureType = this._referencedFurnitureData.FurnitureType;
        if (furnitureType == FurnitureType.WorldWall || furnitureType == FurnitureType.WorldFloor)
        {
          this._environmentCustomisationManager.CreateCustomisablePreview(this._referencedFurnitureData, true).PickUp(data, this);
        }
        else
        {
          FurnitureInstance furnitureInWorldFromData = this._furnitureManager.CreateFurnitureInWorldFromData(this._referencedFurnitureData, true);
          ((FurnitureBehaviour) furnitureInWorldFromData.Behaviour).PickUp(data, this);
        }
      }
    }

    protected override void Start()
    {
      base.Start();
      this.RefreshCardFields();
      this._title.color = ColourReference.GetColour(ColourEnum.BrownColourText);
    }

    public override void RefreshCardFields()
    {
      // An item is locked when the player's level is below its unlock level, the card is not
      // already locked, and it has no stock or its stock is already in the world. A player below
      // level 3 has the card hidden instead. For an item that unlocks at level 5 with quantity 0,
      // a level 2 player gets a deactivated card and a level 4 player gets a locked card.
      if (this._inventoryManager.GetPlayerLevel() < (double) this._referencedFurnitureData.LevelUnlocked && !this.LevelLocked && (((FurnitureStorageInstance) this.ItemInstance).Quantity <= 0 || ((FurnitureStorageInstance) this.ItemInstance).IsInWorld))
      {
        if (this._inventoryManager.GetPlayerLevel() < 3f)
        {
          this.gameObject.SetActive(false);
          return;
        }
        this.LevelLocked = true;
      }
      base.RefreshCardFields();
      Color color = ColourReference.GetColourFromItemRarity(this._referencedFurnitureData.Rarity);
      // The Common rarity colour is replaced by the brown text colour for the border.
      if (ColourReference.GetColourFromItemRarity(ItemRarity.Common) == color)
        color = ColourReference.GetColour(ColourEnum.BrownColourText);
      this._border.color = color;
      // A PreviewResourcePath of "-" means there is no separate preview, so the sprite is looked
      // up by furniture ID.
      if (this._referencedFurnitureData.PreviewResourcePath == "-")
        this._portrait.sprite = this._resourceManager.GetSpriteFromFurnitureID(this._referencedFurnitureData.ID);
      else
        this._portrait.sprite = this._resourceManager.GetSpriteFromFurnitureID(this._referencedFurnitureData.PreviewResourcePath);
      this._localizedTitle.Key = this._referencedFurnitureData.Name;
      this._localizedTitle.UpdateLabel();
      this.RefreshQuantityLabels();
      if (this.LevelLocked)
      {
        this._lockedArea.gameObject.SetActive(true);
        this._lockImage.gameObject.SetActive(true);
        // A zero-duration fade sets the portrait alpha immediately to half.
        this._portrait.DOFade(0.5f, 0.0f);
        this._costArea.gameObject.SetActive(false);
        this._quantityRoot.gameObject.SetActive(false);
        // Appends the unlock level to whatever text the label already holds.
        this._levelUnlockedText.text = this._levelUnlockedText.text + " " + this._referencedFurnitureData.LevelUnlocked.ToString();
      }
      else
      {
        this._portrait.DOFade(1f, 0.0f);
        this._lockImage.gameObject.SetActive(false);
        this._lockedArea.gameObject.SetActive(false);
      }
    }

    /// <summary>
    /// Shows either a quantity badge or a cost. A quantity of 0 shows a badge of "0" for
    /// non-Standard items, and the price for Standard ones that can be bought. A one-off item with
    /// stock shows neither. Any other stock shows its count formatted "n0", for example 1200 as
    /// "1,200" in an English culture.
    /// </summary>
    public void RefreshQuantityLabels()
    {
      FurnitureStorageInstance itemInstance = (FurnitureStorageInstance) this.ItemInstance;
      if (itemInstance.Quantity == 0)
      {
        if (this._referencedFurnitureData.ObtainMethod != FurnitureObtainMethod.Standard)
        {
          this._quantityRoot.gameObject.SetActive(true);
          this._quantityBacking.gameObject.SetActive(true);
          this._quantityLabel.text = itemInstance.Quantity.ToString("n0");
        }
        else
        {
          this._quantityRoot.gameObject.SetActive(false);
          this._quantityBacking.gameObject.SetActive(false);
          this._costArea.gameObject.SetActive(true);
          this._costLabel.text = this._referencedFurnitureData.Cost.ToString("n0");
        }
      }
      else if (this._referencedFurnitureData.OneOff)
      {
        this._quantityRoot.gameObject.SetActive(false);
        this._costArea.gameObject.SetActive(false);
      }
      else
      {
        this._quantityRoot.gameObject.SetActive(true);
        this._quantityBacking.gameObject.SetActive(true);
        this._quantityLabel.text = itemInstance.Quantity.ToString("n0");
        this._costArea.gameObject.SetActive(false);
      }
    }

    public class Factory : Factory<FurnitureCard>
    {
      private DataManager _dataManager;

      public Factory()
      {
      }

      [Inject]
      public void Initialise(DataManager dataManager) => this._dataManager = dataManager;

      /// <summary>
      /// The base Create runs injection first, so Initialise has run before these fields are set.
      /// Start, which reads them, runs later.
      /// </summary>
      public FurnitureCard Create(ItemInstance itemInstance)
      {
        FurnitureCard furnitureCard = this.Create();
        furnitureCard.ItemInstance = itemInstance;
        furnitureCard._referencedFurnitureData = this._dataManager.FurnitureDB.GetByID(itemInstance.ItemID);
        return furnitureCard;
      }
    }
  }
}
