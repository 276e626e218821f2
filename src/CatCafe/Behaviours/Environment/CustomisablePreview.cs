/*
 * A draggable sprite that previews a furniture item in the world before it is placed or bought.
 * The factory fills in the item data and the purchase flag and loads the preview sprite. On Start,
 * the environment manager swaps the world's sprites to the previewed item. Dragging keeps the
 * sprite under the pointer and tints it red outside the unlocked area. On drag end it applies the
 * item, asks the player to confirm a purchase, or restores the saved item, and then destroys
 * itself; the purchase dialogue's callback finishes or undoes the purchase.
 */
using System;
using Zenject;
using UnityEngine;
using UnityEngine.EventSystems;

using CatCafe.Managers;
using CatCafe.UI.Effects;
using CatCafe.Data;
using CatCafe.UI;
using CatCafe.Enums;

namespace CatCafe.Behaviours.Environment
{
	public class CustomisablePreview : InteractableBehaviour
    {
        /// <summary>
        /// A localization key, not display text: OnEndDrag passes it with localize true, so the
        /// floaty text factory looks it up.
        /// </summary>
        private const string TOOLTIP_NEED_MORE_TOKENS = "TOOLTIP_NEED_MORE_TOKENS";

        private EnvironmentCustomisationManager _environmentCustomisationManager;
        private ExpansionManager _expansionManager;
        private FurnitureManager _furnitureManager;

        private FloatyTextBehaviour.Factory _floatyTextFactory;
        private LocalizationManager _localizationManager;
        private ModalDialogueManager _modalDialogueManager;
        private AudioManager _audioManager;

        /// <summary>
        /// Create sets the fields after base.Create has built and injected the object. Start runs
        /// later, so _customisationData is already set when Start reads it.
        /// </summary>
        public class Factory : Zenject.Factory<CustomisablePreview>
        {
            public CustomisablePreview Create(FurnitureItemData customisationData, bool purchasePreview)
            {
                CustomisablePreview preview = base.Create();

                preview._customisationData = customisationData;
                preview._purchasePreview = purchasePreview;
                // Needs a SpriteRenderer on the same GameObject. The sprite comes from the item's
                // PreviewResourcePath under a Resources folder.
                preview._previewSprite = preview.GetComponent<SpriteRenderer>();
                preview._previewSprite.sprite = Resources.Load<Sprite>(customisationData.PreviewResourcePath);

                return preview;
            }
        }

        private SpriteRenderer _previewSprite;
        private FurnitureItemData _customisationData;
        /// <summary>
        /// When true, a valid drop leads to the purchase dialogue. When false, the item is applied
        /// at no cost.
        /// </summary>
        private bool _purchasePreview;

        [Inject]
        void Initialise(
            EnvironmentCustomisationManager environmentCustomisationManager,
            ExpansionManager expansionManager,
            FurnitureManager furnitureManager,
            FloatyTextBehaviour.Factory floatyTextFactory,
            LocalizationManager localizationManager,
            ModalDialogueManager modalDialogueManager,
            AudioManager audioManager)
        {
            _environmentCustomisationManager = environmentCustomisationManager;
            _expansionManager = expansionManager;
            _furnitureManager = furnitureManager;

            _floatyTextFactory = floatyTextFactory;
            _localizationManager = localizationManager;
            _modalDialogueManager = modalDialogueManager;
            _audioManager = audioManager;
        }

        protected override void Start()
        {
            base.Start();

            // Records the item as the manager's pending preview. ResetEnvironmentFurniture and
            // ApplyEnvironmentPreviewFurniture both read that pending preview later.
            _environmentCustomisationManager.PreviewEnvironmentFurniture(_customisationData);
        }

        #region Event Handlers

        public override void OnBeginDrag(PointerEventData data)
        {
            base.OnBeginDrag(data);
        }

        public override void OnDrag(PointerEventData data)
        {
            base.OnDrag(data);

            // The Vector2 cast drops the camera-plane z, so the sprite sits at z 0 wherever the
            // pointer goes.
            transform.position = (Vector2)Camera.main.ScreenToWorldPoint(data.position);

            // The tint is feedback only. OnEndDrag runs the same check again on the final
            // position.
            if(CanPlaceHere())
            {
                _previewSprite.color = Color.white;
            }
            else
            {
                _previewSprite.color = Color.red;
            }
        }

        public override void OnEndDrag(PointerEventData data)
        {
            base.OnEndDrag(data);

            if (CanPlaceHere())
            {
                if (_purchasePreview)
                {
                    // Only affordability is checked here. Tokens are taken later in
                    // BuyCustomisation, and only if the player accepts the dialogue.
                    bool canAfford = _furnitureManager.CanAffordFurnitureFromData(_customisationData);

                    if (canAfford)
                    {
                        string title = _localizationManager.GetString("DIALOGUE_PURCHASE_FURNITURE_TITLE");
                        string description = _localizationManager.GetString("DIALOGUE_PURCHASE_FURNITURE_DESCRIPTION");
                        string name = _localizationManager.GetString(_customisationData.Name);

                        // The description string receives the localized name as argument 0 and the
                        // cost as argument 1. For example, a format of "Buy {0} for {1}?" with
                        // cost 50 reads "Buy Oak Floor for 50?".
                        string totalDescription = string.Format(description, name, _customisationData.Cost);

                        _modalDialogueManager.CreateNotificationDialogue(title, totalDescription, true, PurchaseFurnitureDismissHandler);
                    }
                    else
                    {
                        // Shows the message at the drop point, then reverts the world to the saved
                        // item so the unpaid preview does not stay visible.
                        _floatyTextFactory.Create(TOOLTIP_NEED_MORE_TOKENS, transform.position, localize:true);
                        _environmentCustomisationManager.ResetEnvironmentFurniture();
                    }
                }
                else
                {
                    // The item needs no purchase, so the preview becomes the saved choice straight
                    // away.
                    _environmentCustomisationManager.ApplyEnvironmentPreviewFurniture();
                }
            }
            else
            {
                _environmentCustomisationManager.ResetEnvironmentFurniture();
            }

            // Every path ends here. For a purchase preview, the result is left to
            // PurchaseFurnitureDismissHandler, which the dialogue calls.
            Destroy(this.gameObject);
        }

        /// <summary>
        /// On accept, it saves the previewed item as the world's choice, stores a bought instance,
        /// deducts the cost, and plays the drop sound. On decline, it restores the saved item's
        /// sprites.
        /// </summary>
        private void PurchaseFurnitureDismissHandler(bool accepted)
        {
            if (accepted)
            {
                _environmentCustomisationManager.ApplyEnvironmentPreviewFurniture();
                _environmentCustomisationManager.BuyCustomisation(_customisationData);
                _audioManager.PlaySFX(AudioEvent.DropCustomisation);
            }
            else
            {
                _environmentCustomisationManager.ResetEnvironmentFurniture();
            }
        }

        #endregion

        /// <summary>
        /// Snaps the preview to the pointer. Setting pointerDrag makes the event system send the
        /// rest of the current drag to this preview instead of to the card it started on.
        /// </summary>
        public void PickUp(PointerEventData data, UI.CustomScrollRect.FurnitureCard card)
        {
            Vector3 mousePos = Camera.main.ScreenToWorldPoint(data.position);
            transform.position = mousePos;

            data.pointerDrag = this.gameObject;
        }

        /// <summary>
        /// Tests the current position against ExpansionManager.TotalUnlockedArea; the Vector3
        /// position loses its z on conversion to Vector2.
        /// </summary>
        private bool CanPlaceHere()
        {
            return _expansionManager.UnlockedAreaContains(transform.position);
        }
    }
}
