/*
 * Drives one cat in the café world. The nested factory builds the cat from a CatInstance.
 * Initialise stores the injected managers and gathers the Spine renderers, and SetInstance binds
 * the data record, name label, animator and a CatAI before registering for game start. Input runs
 * through PickUp, OnDrag and OnEndDrag: the cat follows the pointer, the overlapped customer's
 * CustomerAI is told about it, and on release the cat either starts an interaction, is clamped
 * into the world, or is removed if it was dropped over the scroll view. Trigger callbacks track
 * scroll-view overlap and move the linked card in or out, and Tick pins the cat to a customer bone
 * while IsAttachedToCustomerBone is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CatCafe.Navigation;
using CatCafe.Managers;
using CatCafe.UI;
using Spine.Unity;
using Spine;
using UnityEngine.EventSystems;
using Runaway.Extensions;
using CatCafe.AI;
using CatCafe.Enums;
using CatCafe.Animators;
using CatCafe.Interfaces;
using CatCafe.Data;
using CatCafe.Instances;
using Zenject;

namespace CatCafe.Behaviours
{
    public class CatBehaviour : BehaviourBase, IGameStartable
    {
        /// <summary>
        /// Wraps the base Create so a cat built through this overload has its CatInstance bound
        /// before it is returned.
        /// </summary>
        public class Factory : Factory<CatBehaviour>
        {
            [Inject] private CatManager _catManager;
            [Inject] private StartableManager _startableManager;

            public CatBehaviour Create(CatInstance catInstance)
            {
                CatBehaviour cat = base.Create();
                cat.SetInstance(catInstance);
                
                // CatManager is told straight away only when the game is already running. Before
                // that, SetInstance has queued the cat with StartableManager so GameStarted
                // handles it later.
                if (_startableManager.IsGameStarted())
                {
                    _catManager.OnNewCatEnteredWorld(catInstance);
                }

                return cat;
            }
        }

        /// <summary>
        /// PickUp sets this and OnEndDrag clears it. It decides whether OnDrag moves the cat or
        /// pans the camera, and the trigger callbacks ignore everything while it is false.
        /// </summary>
        public bool IsDragging { get; protected set; }
        [HideInInspector]
        public bool IsInteractingWithCustomer { get; private set; }

        public CatNameRenderer CatNameRenderer;
        public RewardHeartsRenderer RewardHeartsRenderer;

        public float SwingDamping = 0.1f;
        public float maxSwingRotation = 30;

        /// <summary>
        /// True while a dragged cat overlaps a collider tagged ScrollRect. OnEndDrag reads it to
        /// decide whether the cat is removed from the world.
        /// </summary>
        private bool _overlappedWithScrollView;
        /// <summary>
        /// The card that PickUp receives. It is inserted back when the cat reaches the scroll view
        /// or the drag or interaction ends, and removed again when a dragged cat leaves the scroll
        /// view.
        /// </summary>
        private UI.CustomScrollRect.CatCard _card;

        protected WorldBounds _worldBounds;
        private WorldManager _worldManager;
        private HintsManager _hintsManager;
        private AudioManager _audioManager;
        protected DataManager _dataManager;
        private LocalizationManager _localizationManager;
        private ItemSelectionScrollViewManager _scrollViewManager;
        private MinigameManager _minigameManager;
        private CatAI.Factory _catAiFactory;
        private FurnitureManager _furnitureManager;
        /// <summary>
        /// Lock/UnlockBoneAttachment toggle this. While it is true, Tick reads _targetCustomer,
        /// _targetBone and _catBodyBone each frame, so AttachToCustomerBone must have set them
        /// first.
        /// </summary>
        public bool IsAttachedToCustomerBone = false;
        private CustomerBehaviour _targetCustomer;
        /// <summary>
        /// Remembers the customer the dragged cat last passed over, so that customer can be sent
        /// DraggingCatLeftCustomer when the cat moves off. It is cleared on end drag.
        /// </summary>
        private CustomerInstance _lastCustomerOverlapped;
        private Bone _targetBone;
        private Bone _catBodyBone;

        private DebugCross _boneDebug;
        
        /// <summary>
        /// Holds only the child mesh renderers picked by name in Initialise. SetRenderersActive
        /// toggles these and no others.
        /// </summary>
        private List<MeshRenderer> _spineRenderers;

        protected CatAnimator _animator;

        /// <summary>
        /// PickUp moves the animator to the dragging layer and OnEndDrag moves it back to the
        /// default layer.
        /// </summary>
        public static string DraggingLayerName = "Dragging";
        public static string DefaultLayerName = "Default";

        /// <summary>
        /// SetInstance uses _dataManager, _localizationManager and _catAiFactory stored here, so
        /// this injection must run before it.
        /// </summary>
        [Inject]
        public void Initialise(WorldBounds worldBounds, HintsManager hintsManager, WorldManager worldManager, 
									AudioManager audioManager, DataManager dataManager, StartableManager startableManager, 
									LocalizationManager localizationManager, CatAI.Factory catAiFactory,
									ItemSelectionScrollViewManager scrollViewManager, MinigameManager minigameManager,
									FurnitureManager furnitureManager)
        {
            _worldBounds = worldBounds;
            _hintsManager = hintsManager;
            _worldManager = worldManager;
            _audioManager = audioManager;
            _dataManager = dataManager;
            _localizationManager = localizationManager;
            _startableManager = startableManager;
            _scrollViewManager = scrollViewManager;
            _minigameManager = minigameManager;
            _furnitureManager = furnitureManager;

            _catAiFactory = catAiFactory;

            // Overrides the run speed in the inherited speed table for this cat.
            MovementTypesToSpeeds[MovementType.Run] = 2.1f;
            
            _spineRenderers = new List<MeshRenderer>();
            MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
            // Only children named exactly "Spine GameObject (Cat)", "0", "1" or "2" are kept. Any
            // other child MeshRenderer is left out and is never toggled by SetRenderersActive.
            foreach (var childRenderer in renderers)
            {
                switch (childRenderer.gameObject.name)
                {
                    case "Spine GameObject (Cat)":
                        _spineRenderers.Add(childRenderer);
                        break;
                    case "0":
                        _spineRenderers.Add(childRenderer);
                        break;
                    case "1":
                        _spineRenderers.Add(childRenderer);
                        break;
                    case "2":
                        _spineRenderers.Add(childRenderer);
                        break;
                }
            }
            
            NavigationAgent = GetComponent<NavigationAgent>();
            
            SkeletonAnimation anim = GetComponentInChildren<SkeletonAnimation>();
            // FirstOrDefault yields null when the skeleton has no bone named Body. Tick and
            // GetBodyBone then work with that null.
            _catBodyBone = anim.Skeleton.Bones.FirstOrDefault(i => i.Data.Name == "Body");
            
            GenerateShadow();

            RewardHeartsRenderer = transform.SearchForNamedChild<RewardHeartsRenderer>("HeartRewards");
        }

        /// <summary>
        /// Looks up the cat's data by ItemID and links the instance and behaviour both ways. It
        /// then fills the localized name label, sets up the animator from ResourceTag and the first
        /// trait's personality animations, and creates a CatAI wired to this behaviour and
        /// animator.
        /// </summary>
        public virtual void SetInstance(CatInstance catInstance)
        {
            var catData = _dataManager.CatsDB.GetByID(catInstance.ItemID);
            ItemInstance = catInstance;
            catInstance.SetBehaviour(this);
            

            CatNameRenderer = transform.SearchForNamedChild<CatNameRenderer>("CatNameRenderer");
            var catName = _localizationManager.GetString(catData.Name);
            CatNameRenderer.SetText(catName);

            string name = catData.ResourceTag;
            _animator = transform.SearchForNamedChild<CatAnimator>("CatRenderer");
            
            _animator.SetupAnimator(name);
            
            // Only Traits[0] picks the personality animations. An empty Traits list throws on the
            // index, and an unmatched trait passes null to the animator.
            var anims = _dataManager.PersonalityAnimationsDB.Items.Where(i => i.Trait == catData.Traits[0]).FirstOrDefault();
            _animator.SetPersonalityAnimations(anims);
            
            _animator.ItemInstance = catInstance;

            if (catInstance.IsExcessCat)
            {
                AI = _catAiFactory.Create();
                (AI as CatAI).Behaviour = this;
                (AI as CatAI).Animator = _animator; 
                (AI as CatAI).Setup();
            }
            else
            {
                AI = _catAiFactory.Create();
                (AI as CatAI).Behaviour = this;
                (AI as CatAI).Animator = _animator;
                (AI as CatAI).Setup();
            }
            
            // Registration happens last, after the name renderer and AI exist, because GameStarted
            // uses both.
            _startableManager.RegisterForStartup(this);
        }

        public void GameStarted()
        {
            CatNameRenderer.SetWidgetActive(false);
            RefreshNavigationStatusForCat();
            
            // The tutorial brush minigame runs only for a fresh save, with zero interactions and
            // zero minigames done. Each cat (not a kitten) that starts under those conditions will
            // try to start it.
            if (ItemInstance is CatInstance && _worldManager.GetTotalInteractionCount() == 0 && _worldManager.GetNumMinigamesCompleted() == 0)
            {
                _minigameManager.StartMinigame(ItemInstance as CatInstance, MinigameType.Brush);
            }
        }

        /// <summary>
        /// Moves the cat so its Body bone sits on the customer's target bone. Both bones are
        /// converted to world space through their own transforms, and the cat's offset from its
        /// body bone is added to the target. Example: a cat at (5,0) with its body bone at (5,1)
        /// has offset (0,-1), so a target bone at (2,3) puts the cat at (2,2).
        /// </summary>
        public override void Tick()
        {
            base.Tick();

            if (IsAttachedToCustomerBone)
            {
                Vector3 worldBonePosition = _targetCustomer.transform.TransformPoint(new Vector2(_targetBone.WorldX, _targetBone.WorldY));
                Vector3 catBodyBoneOffset = transform.TransformPoint(new Vector2(_catBodyBone.WorldX, _catBodyBone.WorldY));

                Vector3 offset = transform.position - catBodyBoneOffset;
                transform.position = worldBonePosition + offset;
            }
        }

        /// <summary>
        /// With a 1-second cooldown, Meow ignores calls that come sooner. _lastMeowTime starts at
        /// DateTime's default value, so the first call plays.
        /// </summary>
        private TimeSpan _meowCooldown = TimeSpan.FromSeconds(1);
        private DateTime _lastMeowTime;
        public override void OnTapStart(PointerEventData data)
        {
            (AI as CatAI).HandleBehaviourTap();
		}

        /// <summary>
        /// While dragging, the cat follows the pointer with its shadow hidden. Otherwise the
        /// gesture is handed to the camera panner.
        /// </summary>
        public override void OnDrag(PointerEventData data)
        {
            if (IsDragging)
            {
                SetShadowVisible(false);
                
                // ScreenToWorldPoint keeps the camera's z, but JumpToPoint takes a Vector2, so the
                // cat's z becomes 0.
                Vector3 point = Camera.main.ScreenToWorldPoint(data.position);
                JumpToPoint(point);

                // Runs on each drag event. The overlapped customer is reported only when it is the
                // scroll view's current target; any other overlapped customer is told the cat
                // left.
                CustomerInstance customer = GetOverlappedCustomer();
                if (customer != null)
                {
                    _lastCustomerOverlapped = customer;
                    CustomerAI customerAI = customer.Behaviour.AI as CustomerAI;
                    if (customerAI.IsScrollViewTarget()) // Only Interact if it's the target
                    {
                        if (customerAI.CanStartCatInteraction(this.ItemInstance as CatInstance))
                        {
                            (customer.Behaviour.AI as CustomerAI).DraggingCatOverlappedCustomer(ItemInstance as CatInstance);
                        }
                        else
                        {
                            (customer.Behaviour.AI as CustomerAI).DraggingCatOverlappedCustomer(ItemInstance as CatInstance);
                        }
                    }
                    else
                    {
                        (_lastCustomerOverlapped.Behaviour.AI as CustomerAI).DraggingCatLeftCustomer();
                    }
                }
                else if (_lastCustomerOverlapped != null)
                {
                    (_lastCustomerOverlapped.Behaviour.AI as CustomerAI).DraggingCatLeftCustomer();
                    // Clearing here sends DraggingCatLeftCustomer once, when the cat leaves the
                    // customer, instead of on every later drag event.
                    _lastCustomerOverlapped = null;
                }
            }
            else
            {
                SwitchInputToCameraPanner(data);
            }
        }

        /// <summary>
        /// First undoes what PickUp changed: shadow, minigames, sorting layer and order updates.
        /// Then it settles the drop in order: an eligible customer, bounds clamping, card return,
        /// hint, and removal over the scroll view.
        /// </summary>
        public override void OnEndDrag(PointerEventData data)
        {
            SetShadowVisible(true);
            AI.SetMinigamesEnabled(true);
            var animator = (AI.Animator as CatAnimator);
            animator.ShouldUpdateRendererSortingOrder = true;
            animator.SetSortingLayer(CatBehaviour.DefaultLayerName);
            _lastCustomerOverlapped = null;
            IsDragging = false;
            
            CustomerInstance customer = GetOverlappedCustomer();
            if (customer != null)
            {
                var customerAI = (customer.Behaviour.AI as CustomerAI);
                customerAI.DraggingCatLeftCustomer();
                // The early return skips the clamping, card return, hint and removal below.
                // EndInteraction puts the card back when the interaction finishes.
                if (customerAI.CanStartCatInteraction(ItemInstance as CatInstance))
                {
                    customerAI.StartCatInteraction(ItemInstance as CatInstance);
                    return;
                }
            }
            else
            {
                // With no customer under the cat, the scroll view's target customer, if there is
                // one, is told the cat left the drop area.
                var dropTarget = _scrollViewManager.GetTargetCustomer();
                if (dropTarget != null)
                {
                    (dropTarget.AI as CustomerAI).DraggingCatLeftBoundaries();
                }
                
            }
            
            if (!_worldBounds.IsPointInBounds(transform.position))
            {
                transform.position = _worldBounds.GetClosestInBoundsPoint(transform.position);
            }

            PutCardBack();

            // The drag hint is tried only while the world has recorded no interactions.
            if (_worldManager.GetTotalInteractionCount() == 0)
            {
                _hintsManager.DragHint.TryShow();
            }
          
            if (_overlappedWithScrollView)
            {
                RemoveFromWorld();
            }
        }


        /// <summary>
        /// Returns the first customer collider within the cat's CircleCollider2D radius whose
        /// customer is selected and has no InteractionInstance, or null. The order is
        /// OverlapCircleAll's, and the radius is used unscaled by the transform.
        /// </summary>
        public CustomerInstance GetOverlappedCustomer()
        {
            Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, GetComponent<CircleCollider2D>().radius);
            foreach (var overlappedCollider in colliders)
            {
                if (overlappedCollider.CompareTag("Customer"))
                {
	                CustomerBehaviour customer = overlappedCollider.GetComponent<CustomerBehaviour>();
                    if ((customer.AI as CustomerAI).InteractionInstance == null && customer.IsSelected)
                    {
	                    return customer.ItemInstance as CustomerInstance;
                    }
                }
            }
            return null;
        }

        public void Meow()
        {
	        if (DateTime.Now > _lastMeowTime + _meowCooldown) 
	        {
		        _audioManager.PlaySFX(AudioEvent.CatNoise);
		        _lastMeowTime = DateTime.Now;
	        }
        }

        /// <summary>
        /// With colliders off, the cat stops receiving trigger callbacks and is not found by
        /// overlap queries during the interaction.
        /// </summary>
        public void StartInteraction()
        {
            IsInteractingWithCustomer = true;
            SetCollidersActive(false);
            SetShadowVisible(false);
        }

        public void EndInteraction()
        {
            PutCardBack();
            
            IsInteractingWithCustomer = false;
            SetCollidersActive(true);
            // The shadow stays hidden if furniture mode is on, matching HandleFurnitureModeSet.
            SetShadowVisible(!_furnitureManager.IsFurnitureModeActive());
        }

        /// <summary>
        /// Unity's bool check also treats a destroyed card as absent. _card is not cleared, so
        /// later calls insert the same card again.
        /// </summary>
        private void PutCardBack()
        {
            if (_card)
            {
                _card.InsertCard();
            }
        }

        /// <summary>
        /// The instance is marked out of the world before the GameObject is destroyed.
        /// </summary>
        public void RemoveFromWorld()
        {
            ItemInstance.IsInWorld = false;
            Destroy(gameObject);
        }

        public void JumpToPoint(Vector2 point)
        {
            transform.position = point;
        }

        /// <summary>
        /// Starts a drag from a card: it interrupts the AI, turns off minigames, freezes
        /// sorting-order updates on the dragging layer and snaps the cat to the pointer. Setting
        /// pointerDrag makes the EventSystem send later drag events to this cat.
        /// </summary>
        public void PickUp(PointerEventData data, UI.CustomScrollRect.CatCard card)
        {
            IsDragging = true;
            var animator = (AI.Animator as CatAnimator);
            animator.ShouldUpdateRendererSortingOrder = false;
            animator.SetSortingLayer(CatBehaviour.DraggingLayerName);

            var ai = AI as CatAI;
            ai.FullInterrupt();

            ai.SetMinigamesEnabled(false);

            _card = card;
            Vector3 point = Camera.main.ScreenToWorldPoint(data.position);
            JumpToPoint(point);
            
            data.pointerDrag = gameObject;
        }

        /// <summary>
        /// Entering a ScrollRect collider during a drag marks the overlap and puts the card back.
        /// </summary>
        private void OnTriggerEnter2D(Collider2D collision)
        {	
            if(!IsDragging)
            {
                return;
            }

            if (collision.CompareTag("ScrollRect"))
            {
                _overlappedWithScrollView = true;
                if (_card)
                {
                    PutCardBack();
                }
            }
        }

        /// <summary>
        /// Repeats the enter logic each physics step, so the flag stays set even if the enter event
        /// ran while the cat was not yet dragging.
        /// </summary>
        void OnTriggerStay2D(Collider2D collision)
        {
	        if(!IsDragging)
	        {
		        return;
	        }
	
	        if (collision.CompareTag("ScrollRect"))
	        {
		        _overlappedWithScrollView = true;
		        if(_card)
		        {
			        PutCardBack();
		        }
	        }
        }

        /// <summary>
        /// Leaving the scroll view during a drag clears the flag and takes the card out again, so
        /// the card is missing while the cat is back in the world.
        /// </summary>
        private void OnTriggerExit2D(Collider2D collision)
        {
            if (!IsDragging)
            {
                return;
            }
        
            if (collision.CompareTag("ScrollRect"))
            {
                _overlappedWithScrollView = false;
              
                if(_card)
                {
                    _card.RemoveCard();
                }
          
            }
        }

        /// <summary>
        /// Stores the customer and bone Tick follows, finds the customer's DebugCross, and locks
        /// the attachment at once.
        /// </summary>
        public void AttachToCustomerBone(CustomerBehaviour customer, Bone targetBone)
        {
            _targetCustomer = customer;
            _targetBone = targetBone;

            _boneDebug = customer.GetComponentInChildren<DebugCross>();
            LockBoneAttachment();
        }


        /// <summary>
        /// The cross colour shows the state: red when unlocked, green when locked.
        /// </summary>
        public void UnlockBoneAttachment()
        {
            _boneDebug.Color = Color.red;
            IsAttachedToCustomerBone = false;
        }

        public void LockBoneAttachment()
        {
            _boneDebug.Color = Color.green;
            IsAttachedToCustomerBone = true;
        }

        public Bone GetBodyBone()
        {
            return _catBodyBone;
        }
        
        /// <summary>
        /// Furniture mode hides the cat's renderers, colliders and shadow, and restores them when
        /// it ends. The shadow is touched only if one was generated.
        /// </summary>
        public override void HandleFurnitureModeSet(bool furnitureModeSet)
        {
	        SetRenderersActive(!furnitureModeSet);
	        SetCollidersActive(!furnitureModeSet);
	        
	        if (_shadow != null)
	        {
		        SetShadowVisible(!furnitureModeSet);
	        }
        }
        
        public override void SetRenderersActive(bool active)
        {
	        if (_spineRenderers != null)
	        {
		        foreach (var childRenderer in _spineRenderers)
		        {
			        if (childRenderer != null)
			        {
				        childRenderer.enabled = active;
			        }
		        }
	        }
        }

        public void RefreshNavigationStatusForCat()
        {
            RefreshNavigation();
        }
    }
}
