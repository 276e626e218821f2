/*
 * Represents a pickup in the world, such as a currency or a reward, along with its sprites, amount
 * texts and tap particles. The nested Factory builds each one. It instantiates the prefab, links
 * it to its CollectibleInstance data, registers that data with WorldManager, prepares the
 * CollectibleAnimator and attaches a CollectibleAI. Because the factory assigns AI before Start
 * runs, Start can cast and initialise it. A tap on an item that does not auto-collect removes its
 * data from the world, hands control to the AI's Collect and sends an analytics event. Kill
 * removes the data and destroys the object.
 */
using System;
using System.Collections.Generic;
using CatCafe.AI;
using CatCafe.Animators;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Managers;
using DG.Tweening;
using Runaway.Extensions;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace CatCafe.Behaviours
{
    public class CollectibleBehaviour : BehaviourBase
    {
        /// <summary>
        /// Data record for this pickup, assigned by the factory before Start runs; currency checks
        /// and world registration both go through it.
        /// </summary>
        public CollectibleInstance CollectibleInstance;
        public class Factory : Factory<CollectibleBehaviour>
        {
            private WorldManager _worldManager;
            private ResourceManager _resourceManager;
            private CollectibleManager _collectibleManager;
            private WorldBounds _worldBounds;
            private CollectibleAI.Factory _collectableAIFactory;
            private GhostCollectibleBehaviour.GhostFactory _ghostFactory;


            [Inject]
            private void Initialise(WorldManager worldManager, CollectibleAI.Factory collectableAIFactory , GhostCollectibleBehaviour.GhostFactory ghostFactory)
            {
                _worldManager = worldManager;
                _collectableAIFactory = collectableAIFactory;
                _ghostFactory = ghostFactory;
            }

            /// <summary>
            /// Core creation path that every other Create and CreateReward overload ends in. The
            /// instant flag is stored here and read later by Start. The AI is assigned here because
            /// Start casts it to CollectibleAI and would fail without it.
            /// </summary>
            public CollectibleBehaviour Create(CollectibleInstance collectibleInstance, bool autoCollect, bool instant = false)
            {
                CollectibleBehaviour go = Create();
                go._instantResourceLoad = instant;
                // Links the data to this behaviour before registering it, so the world manager
                // receives an instance that already points at its object.
                collectibleInstance.SetBehaviour(go, false);
                go.CollectibleInstance = collectibleInstance;
                _worldManager.AddCollectibleToWorld(collectibleInstance);
                CollectibleAnimator animator = go.GetComponentInChildren<CollectibleAnimator>();
                animator.SetupAnimator();
                // Ticks are switched off right after setup, which leaves the AI that receives this
                // animator to drive it.
                animator.DisableAnimatorTicks();
                CollectibleAI ai = _collectableAIFactory.Create();
                ai.Setup(autoCollect, go, animator);
                go.AI = ai;
                return go;
            }

            /// <summary>
            /// Builds a customer-linked pickup whose instance carries the customer components, cat
            /// ID, customer name, time taken and bonus-ribbon flag.
            /// </summary>
            public CollectibleBehaviour Create(Currency currency, long currencyAmount, bool autoCollect, List<CustomerComponentInstance> customerComponents, string catID, string customerName, TimeSpan _timeTaken, bool shouldDisplayBonusRibbon = false)
            {
                CollectibleInstance collectableInstance = new CollectibleInstance(currency, currencyAmount, customerComponents, catID, customerName, _timeTaken, shouldDisplayBonusRibbon);
                CollectibleBehaviour go = Create(collectableInstance, autoCollect);
                return go;
            }

            public CollectibleBehaviour CreateReward(string reward, long currencyAmount, bool autoCollect, List<CustomerComponentInstance> customerComponents, string catID, string customerName, TimeSpan _timeTaken, bool shouldDisplayBonusRibbon = false)
            {
                CollectibleInstance collectableInstance = new CollectibleInstance(reward, currencyAmount, customerComponents, catID, customerName, _timeTaken, shouldDisplayBonusRibbon);
                CollectibleBehaviour go = Create(collectableInstance, autoCollect);
                return go;
            }

            /// <summary>
            /// Reward variant with no customer data: null components, IDs and names, a zero time
            /// and no bonus ribbon.
            /// </summary>
            public CollectibleBehaviour CreateReward(string reward, long currencyAmount, bool autoCollect, bool isFake)
            {
                CollectibleInstance collectableInstance = new CollectibleInstance(reward, currencyAmount, null, null, null, System.TimeSpan.Zero, false);
                CollectibleBehaviour go = Create(collectableInstance, autoCollect);
                return go;
            }

            /// <summary>
            /// Uses the normal creation path, then marks the AI as restored from save.
            /// </summary>
            public CollectibleBehaviour CreateFromSave(CollectibleInstance collectibleInstance, bool autoCollect, bool instant = false)
            {
                CollectibleBehaviour go = Create(collectibleInstance, autoCollect, instant);
                var ai = go.AI as CollectibleAI;
                ai.CreatedFromSave = true;
                return go;
            }

            public CollectibleBehaviour Create(Currency currency, long currencyAmount, bool autoCollect)
            {
                // Forwards to the four-argument overload with false, producing a pickup with no
                // customer data.
                return Create(currency, currencyAmount, autoCollect,false);
            }

            public CollectibleBehaviour Create(Currency currency, long currencyAmount, bool autoCollect, bool isFake)
            {
                CollectibleInstance collectableInstance = new CollectibleInstance(currency, currencyAmount, null, null, null, System.TimeSpan.Zero, false);
                CollectibleBehaviour go = Create(collectableInstance, autoCollect);
                return go;
            }

            /// <summary>
            /// Builds a ghost pickup. Unlike Create, it never registers the instance with
            /// WorldManager and always passes false for auto-collect to the AI, whatever
            /// autoCollect is.
            /// </summary>
            public GhostCollectibleBehaviour CreateGhost(Currency currency, long currencyAmount, bool autoCollect)
            {
                GhostCollectibleBehaviour go = _ghostFactory.Create();
                CollectibleInstance collectableInstance = new CollectibleInstance(currency, currencyAmount, null, null, null, System.TimeSpan.Zero,false);
                collectableInstance.SetBehaviour(go, false);
                go.CollectibleInstance = collectableInstance;
                CollectibleAnimator animator = go.GetComponentInChildren<CollectibleAnimator>();
                animator.SetupAnimator();
                animator.DisableAnimatorTicks();
                CollectibleAI ai = _collectableAIFactory.Create();
                go.AI = ai;
                ai.Setup(false, go, animator);
                return go;
            }

            /// <summary>
            /// Always produces an auto-collecting Hearts pickup. UpdateContents must run before
            /// IconLock is set, because once the lock is on, later UpdateContents calls leave the
            /// icon unchanged.
            /// </summary>
            public CollectibleBehaviour CreateCustomCollectible(Sprite icon, Vector2 spawnLocation, int Quantity)
            {
                CollectibleBehaviour go = Create(Currency.Hearts, Quantity, true);
                go.UpdateContents(icon);
                go.IconLock = true;
                go.transform.position = spawnLocation;
                return go;
            }
        }

        public Sprite CollectibleSprite;
        /// <summary>
        /// Main icon renderer, found in Awake by the child name CollectibleRenderer.
        /// </summary>
        public SpriteRenderer _itemIcon;
        protected SpriteRenderer _itemIconFG;
        private TextMesh _amountText;
        private TextMesh _amountTextOnImage;
        private TextMesh _bonusText;
        private ParticleSystem _tappedParticleSystem;

        private CollectibleAI _collectibleAI;
        private HintsManager _hintManager;
        private ResourceManager _resourceManager;
        private StatisticsManager _statsManager;
        private WorldManager _worldManager;
        private AudioManager _audioManager;
        private FurnitureManager _furnitureManager;
		
		/// <summary>
		/// When true, UpdateContents ignores new sprites, so a custom icon survives later updates.
		/// </summary>
		public bool IconLock = false;
        /// <summary>
        /// Set by PutAmountTextOverImage; while true, SetAmountTextActive keeps the below-image
        /// amount text hidden.
        /// </summary>
        private bool _showAmountTextOnImage = false;
        private bool _instantResourceLoad;
        /// <summary>
        /// Master switch checked by SetAmountTextActive; when false, the amount text is never shown
        /// there.
        /// </summary>
        public bool ShouldShowAmountText = true;

        [Inject]
        public void Initialise(WorldManager worldManager, HintsManager hintManager,ResourceManager resourceManager, AudioManager audioManager, StatisticsManager statsManager,FurnitureManager furnitureManager)
        {
            _worldManager = worldManager;
            _hintManager = hintManager;
            _resourceManager = resourceManager;
            _audioManager = audioManager;
            _statsManager = statsManager;
            _furnitureManager = furnitureManager;
        }

        private void Update()
        {
        }

        /// <summary>
        /// Finds renderers by GameObject name, so the names must match exactly; if two share a
        /// name, the later one in the hierarchy wins. The three text lookups search under the
        /// CollectibleRenderer child, so the prefab needs that child.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            var sprites = GetComponentsInChildren<SpriteRenderer>();
            foreach (var sprite in sprites)
            {
                switch (sprite.name)
                {
                    case "CollectibleRenderer":
                        _itemIcon = sprite;
                        break;
                    case "CollectableFG":
                        _itemIconFG = sprite;
                        break;
                }
            }
            _amountText = _itemIcon.transform.SearchForNamedChild<TextMesh>("AmountText");
            _bonusText = _itemIcon.transform.SearchForNamedChild<TextMesh>("BonusText");
            _amountTextOnImage = _itemIcon.transform.SearchForNamedChild<TextMesh>("AmountTextOnImage");
            _tappedParticleSystem = GetComponentInChildren<ParticleSystem>();
        }

        /// <summary>
        /// Unregisters the data before destroying the object, so the world manager no longer lists
        /// this pickup.
        /// </summary>
        public void Kill()
        {
            _worldManager.RemoveCollectibleFromWorld(CollectibleInstance);
            Destroy(gameObject);
        }

        /// <summary>
        /// Hides the below-image amount text and initialises the AI with the instant flag stored by
        /// the factory. A pickup that needs tapping becomes a soft-guidance target. A Hearts pickup
        /// also switches to the card sprites, with the foreground on the FrontEffects layer and its
        /// object left inactive. An auto-collecting pickup instead draws on the UIFrontEffects
        /// layer.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            _amountText.gameObject.SetActive(false);
            _amountTextOnImage.gameObject.SetActive(_showAmountTextOnImage);
            _collectibleAI = AI as CollectibleAI;
            _collectibleAI.InitializeAI(_instantResourceLoad);
            if (_itemIconFG != null)
            {
                _itemIconFG.enabled = false;
            }
            if (!_collectibleAI.ShouldAutoCollect)
            {
                _hintManager.SoftGuidance.SetTargetToGuideTowards(transform);
                if(CollectibleInstance.Currency == Currency.Hearts)
                {
                    _itemIcon.sprite = _resourceManager.GetSpriteFromCurrency("Harvest_Card");
                    _itemIconFG.sprite = _resourceManager.GetSpriteFromCurrency("Harvest_CardFG");
                    // The foreground is enabled only outside furniture mode, although its
                    // GameObject is deactivated on the next lines either way.
                    _itemIconFG.enabled = !_furnitureManager.IsFurnitureModeActive();
                    _itemIconFG.sortingLayerName = "FrontEffects";
                    _itemIconFG.gameObject.SetActive(false);
                }
            }
            else
            {
                // Takes the first SpriteRenderer in this object's hierarchy, including this object
                // itself.
                var sprite = GetComponentInChildren<SpriteRenderer>();
                sprite.sortingLayerName = "UIFrontEffects";
            }
        }
        
        /// <summary>
        /// Auto-collecting pickups ignore taps. For the others, the order is: stop coroutines,
        /// remove the data from the world and from soft guidance, then let the AI collect and log
        /// the currency name as a TapCollectable event.
        /// </summary>
        public override void OnTapStart(PointerEventData data)
        {
            if(_collectibleAI.ShouldAutoCollect)
            {
                return;
            }
            StopAllCoroutines();
            _worldManager.RemoveCollectibleFromWorld(CollectibleInstance);
            _hintManager.SoftGuidance.RemoveTargetToGuideTowards(transform);
            _collectibleAI.Collect(this);
            Dictionary<string, string> param = new Dictionary<string, string>()
            {
                { "Currency", CollectibleInstance.Currency.ToString()},
            };
		    _statsManager.SendEvent(TrackedEvent.TapCollectable, param);
        }

        /// <summary>
        /// Replaces both the stored sprite and the shown sprite, unless IconLock is set.
        /// </summary>
        public void UpdateContents(Sprite sprite)
        {
            if (!IconLock)
            {
                CollectibleSprite = sprite;
                _itemIcon.sprite = sprite;
            }
        }

        public override void OnTapEnd(PointerEventData data) { }

        public void FireCreateFeedback()
        {
        }

        /// <summary>
        /// Always hides the text first. For example, with ShouldShowAmountText true and the text
        /// not placed over the image, calling with true shows it again. If the text was moved onto
        /// the image, it stays hidden, since the on-image text is used instead.
        /// </summary>
        public void SetAmountTextActive(bool active)
        {
            _amountText.gameObject.SetActive(false);
            if(ShouldShowAmountText)
            {
                if (_showAmountTextOnImage) 
                {
                    return;
                }
                _amountText.gameObject.SetActive(active);
            }
        }
        /// <summary>
        /// Writes both text meshes, so whichever one is visible shows the same value.
        /// </summary>
        public void SetAmountText(string newText)
        {
            _amountText.text = newText;
            _amountTextOnImage.text = newText;
        }
        public void SetBonusText(string newText)
        {
            _bonusText.text = newText;
        }
        /// <summary>
        /// Switches the amount display to the on-image text, and sets the flag that keeps
        /// SetAmountTextActive from showing the other one later.
        /// </summary>
        public void PutAmountTextOverImage()
        {
            _showAmountTextOnImage = true;
            _amountText.gameObject.SetActive(false);
            _amountTextOnImage.gameObject.SetActive(_showAmountTextOnImage);
        }

        /// <summary>
        /// Centres the on-image text on its parent and turns it white, after switching to it.
        /// </summary>
        public void SetAmountTextForBonusHearts()
        {
            PutAmountTextOverImage();
            _amountTextOnImage.gameObject.transform.localPosition = Vector3.zero;
            _amountTextOnImage.color = Color.white;
        }

        public void SetParticleSystemColor(Color c)
        {
            // The main module is a struct view; assigning to its startColor writes through to the
            // particle system.
            var emitterSettings = _tappedParticleSystem.main;
            emitterSettings.startColor = new ParticleSystem.MinMaxGradient(c);
        }

        public void FireTapEffect()
        {
            _tappedParticleSystem.Play();
        }


        /// <summary>
        /// Hides the foreground and, for every currency except Hearts, the amount text. It then
        /// plays the collect sound that the resource manager maps to this currency.
        /// </summary>
        public void FireCollectFeedback()
        {
            if (_itemIconFG != null)
            {
                _itemIconFG.enabled = false;
            }
            if (CollectibleInstance.Currency != Currency.Hearts) 
            { 
                _amountText.gameObject.SetActive(false); 
            }
            AudioEvent collectSFX = _resourceManager.GetAudioEventFromCollectCurrency(CollectibleInstance.Currency);
            _audioManager.PlaySFX(collectSFX);
        }
        /// <summary>
        /// In furniture mode the pickup is hidden and untappable, and the AI is told to adjust its
        /// customer notes.
        /// </summary>
        public override void HandleFurnitureModeSet(bool furnitureModeSet)
        {
            SetCollidersActive(!furnitureModeSet);
            SetRenderersActive(!furnitureModeSet);
            _collectibleAI.HandleFurnitureModeForCustomerNotes(furnitureModeSet);
        }
        /// <summary>
        /// Snapshot mode hides only the renderers and leaves the colliders as they are.
        /// </summary>
        public override void HandleSnapshotModeEntered()
        {
             SetRenderersActive(false);
        }
        public override void HandleSnapshotModeExited()
        {
             SetRenderersActive(true); 
        }

        /// <summary>
        /// Covers every Collider2D in this object and its children.
        /// </summary>
        public override void SetCollidersActive(bool active)
        {
            var colliders = GetComponentsInChildren<Collider2D>();
            foreach (var collider in colliders)
            {
                collider.enabled = active;
            }
        }
    }
}
