/*
 * Runs one café customer as a state machine over CustomerAction. Tick re-decides only when
 * CurrentAction is Unsure. DetermineNextAction then picks the first matching condition, and
 * SetCurrentAction starts the coroutine for it on the customer's behaviour. Most coroutines set
 * CurrentAction back to Unsure when they end, which hands control back to the next Tick. Taps,
 * dragged cats, the bio panel and the interrupt methods feed into the same shared state:
 * InteractionInstance, the customer instance's Arrived, Paid and VIP fields, and CanRunMinigame.
 * Zenject calls Initialise first, then Setup has to run before StartWidgetRoutines or Tick.
 */
using System;
using System.Linq;
using System.Collections;

using Zenject;
using Spine;
using UnityEngine;

using CatCafe.Enums;
using CatCafe.Managers;
using CatCafe.Behaviours;
using CatCafe.Animators;
using CatCafe.Instances;
using CatCafe.Data;
using CatCafe.UI.ModalDialogue;

namespace CatCafe.AI
{
    /// <summary>
    /// Holds the per-customer decision logic. The visible object and its animations live in the
    /// behaviour and animator passed to Setup.
    /// </summary>
    public class CustomerAI : AIBase
    {
        #region references

        /// <summary>
        /// The customer's current interaction. Null means the customer waits for service. An
        /// unfinished, unsuspended CatInteractionInstance means InteractWithCat, and a concluded
        /// one leads to paying and then leaving.
        /// </summary>
        public InteractionInstance InteractionInstance;

        public bool ReadyForKittenMode = false;
        /// <summary>
        /// True while RunWaitForMinigame is offering a minigame. HandleBehaviourTap consumes it and
        /// starts the pending minigame, and RunInteractWithCat or RunWaitForReward clear it when
        /// time runs short.
        /// </summary>
        public bool CanRunMinigame { get; private set; }

        /// <summary>
        /// Last destination chosen by FindRandomValidPoint or handed to a walk or carry call.
        /// </summary>
        public Vector2 TargetPoint;

        /// <summary>
        /// Minimum and maximum of the random speed factor for walking. A roll of 1.2 makes both the
        /// movement and the walk animation 20% faster.
        /// </summary>
        public readonly float[] WalkSpeedLims = new float[2] { 1f, 1.4f };
        /// <summary>
        /// Minimum and maximum of the random speed factor used while carrying.
        /// </summary>
        public readonly float[] CarrySpeedLims = new float[2] { 1f, 1.2f };

        #endregion

        #region fields

        /// <summary>
        /// Looked up among the Spine skeleton's bones, and also passed as the bone the thought
        /// bubble follows.
        /// </summary>
        private string _customerHeadBoneName = "Head";
        /// <summary>
        /// Unsure is the state that makes Tick call DetermineNextAction. Every other value stays
        /// until a coroutine, a tap handler or an interrupt changes it.
        /// </summary>
        public CustomerAction CurrentAction;

        private WorldManager _worldManager;
        private TimeManager _timeManager;
        private FurnitureManager _furnitureManager;
        private ThoughtBubbleManager _thoughtBubbleManager;
        private CustomerInstance _customerInstance;
        private CustomerBehaviour _customerBehaviour;
        private InteractionManager _interactionManager;
        private InventoryManager _inventoryManager;
        private ItemSelectionScrollViewManager _scrollViewManager;
        private CollectibleManager _collectibleManager;
        private MinigameManager _minigameManager;
        private NavigationManager _navigationManager;
        private WaitingAreaBounds _waitingAreaBounds;
        private HintsManager _hintManager;
        private DataManager _dataManager;
        private ResourceManager _resourceManager;
        private CustomerManager _customerManager;
        private LocalizationManager _localizationManager;
        private DoorBehaviour _cafeDoor;
        private DoorAnimator _doorAnimator;
        private VIPTraitUnlockFeedback _vipTraitUnlockFeedback;
        private DragHint _dragHint;
        private MenuManager _menuManager;
        private ModalDialogueManager _modalDialogueManager;
        private SnapshotModeManager _snapshotModeManager;

        /// <summary>
        /// Stored only for the Wait, Excited, InteractWithCat and InteractWithKitten coroutines, so
        /// those are the ones SetCurrentAction stops when the action changes.
        /// </summary>
        private Coroutine _currentRunningCoroutine;

        /// <summary>
        /// Set by the two boundary callbacks below. While waiting for service, it chooses between
        /// the excited animation and the plain waiting animation.
        /// </summary>
        private bool _draggingCatInBoundaries;
        /// <summary>
        /// The cat whose reward preview is on screen. Comparing against it keeps repeated overlap
        /// calls from rebuilding the preview for the same cat.
        /// </summary>
        private CatInstance _lastCatDraggedOver;

        private Bone _customerHeadBone;

        /// <summary>
        /// Starts at DateTime.MinValue, so the first overlap check in RunWaitForService passes at
        /// once.
        /// </summary>
        private DateTime _lastOverlapReaction;

        private DateTime _startedWaitingTime;
        /// <summary>
        /// Non-null while RunWaitForMinigame runs. StartWaitingForMinigame checks it so that only
        /// one minigame wait runs at a time.
        /// </summary>
        private Coroutine _minigameCoroutine;
        /// <summary>
        /// The minigame that a tap starts while CanRunMinigame is true.
        /// </summary>
        private MinigameType _pendingMinigame;

        #endregion

        #region interface

        public delegate void OnFinishedCatInteractionHandler();
        public OnFinishedCatInteractionHandler OnFinishedCatInteraction;

        /// <summary>
        /// Called by Zenject with every dependency. It only stores them, so nothing here may touch
        /// Behaviour or Animator yet.
        /// </summary>
        [Inject]
        public void Initialise(
            WorldManager worldManager,
            TimeManager timeManager,
            FurnitureManager furnitureManager,
            ThoughtBubbleManager thoughtBubbleManager,
            InteractionManager interactionManager,
            InventoryManager inventoryManager,
            ItemSelectionScrollViewManager scrollViewManager,
            CollectibleManager collectibleManager,
            MinigameManager minigameManager,
            NavigationManager navigationManager,
            WaitingAreaBounds waitingAreaBounds,
            HintsManager hintManager,
            DataManager dataManager,
            ResourceManager resourceManager,
            CustomerManager customerManager,
            LocalizationManager localizationManager,
            DoorBehaviour doorBehaviour,
            VIPTraitUnlockFeedback VIPTraitUnlockFeedback,
            DragHint dragHint,
            MenuManager menuManager,
            ModalDialogueManager modalDialogueManager,
            SnapshotModeManager snapshotModeManager
        )
        {
            _worldManager = worldManager;
            _timeManager = timeManager;
            _furnitureManager = furnitureManager;
            _thoughtBubbleManager = thoughtBubbleManager;
            _interactionManager = interactionManager;
            _inventoryManager = inventoryManager;
            _scrollViewManager = scrollViewManager;
            _collectibleManager = collectibleManager;
            _minigameManager = minigameManager;
            _navigationManager = navigationManager;
            _localizationManager = localizationManager;
            _waitingAreaBounds = waitingAreaBounds;
            _hintManager = hintManager;
            _dataManager = dataManager;
            _resourceManager = resourceManager;
            _customerManager = customerManager;
            _cafeDoor = doorBehaviour;
            _vipTraitUnlockFeedback = VIPTraitUnlockFeedback;
            _dragHint = dragHint;
            _menuManager = menuManager;
            _modalDialogueManager = modalDialogueManager;
            _snapshotModeManager = snapshotModeManager;
        }

        /// <summary>
        /// Binds the AI to its behaviour and animator. The behaviour's ItemInstance has to be a
        /// CustomerInstance (a hard cast), and the behaviour is expected to be a CustomerBehaviour,
        /// because its ThoughtBubble is read straight away.
        /// </summary>
        public void Setup(BehaviourBase behaviour, AnimatorBase animator)
        {
            Behaviour = behaviour;
            _customerInstance = (CustomerInstance)Behaviour.ItemInstance;
            Animator = animator;
            _customerBehaviour = Behaviour as CustomerBehaviour;

            BehaviourThoughtBubble = _customerBehaviour.ThoughtBubble;
            BehaviourThoughtBubble.SetTargetBone(Behaviour.transform, Animator as AnimatorBase, _customerHeadBoneName);
            // The bubble stays hidden until RunWaitForService or RunWaitForMinigame shows it.
            HideThoughtBubble();

            // These event subscriptions point at behaviour handlers, and Unsubscribe removes the
            // furniture and snapshot ones.
            _furnitureManager.OnFurnitureModeSet += Behaviour.HandleFurnitureModeSet;
            _doorAnimator = _cafeDoor.GetComponentInChildren<DoorAnimator>();
            _modalDialogueManager.OnCustomerBioPanelOpened += HandleCustomerBioOpened;
            _snapshotModeManager.OnSnapshotModeEntered += Behaviour.HandleSnapshotModeEntered;
            _snapshotModeManager.OnSnapshotModeExited += Behaviour.HandleSnapshotModeExited;

            // Matches the colliders to the snapshot state at setup time. Later changes arrive
            // through the snapshot events subscribed above.
            _customerBehaviour.SetCollidersActive(!_snapshotModeManager.SnapshotModeIsActive);
        }

        /// <summary>
        /// Needs the animator to be a CustomerAnimator with a Spine skeleton. Bones are matched by
        /// name, and FirstOrDefault yields null when a name is missing.
        /// </summary>
        public void StartWidgetRoutines()
        {
            ExposedList<Bone> bones = (Animator as CustomerAnimator).SkeletonAnimation.Skeleton.Bones;

            _customerHeadBone = bones.Where(i => i.Data.Name == _customerHeadBoneName).FirstOrDefault();
            // One unit above the head bone, where the customer timer sits.
            Vector2 headBoneOffset = new Vector2(0, 1f);
            Bone rootBone = bones.Where(i => i.Data.Name == "root").FirstOrDefault();
            Vector2 rootBoneOffset = new Vector2(-0.375f, 1.5f);

            _customerBehaviour.CustomerTimer.StartFollowBehaviour(_customerBehaviour, _customerHeadBone, headBoneOffset);
            // The level renderer follows the head bone, shifted 0.375 left and 1.5 up. The name
            // tag follows the root bone with its own configured offset.
            _customerBehaviour.LevelRenderer.StartFollowBehaviour(_customerBehaviour, _customerHeadBone, rootBoneOffset);
            _customerBehaviour.NameTag.StartFollowBehaviour(_customerBehaviour, rootBone, _customerBehaviour.NameTag.Offset);
        }

        public override void Tick(float deltaTime)
        {
            // Nothing can be decided before Setup has bound a behaviour.
            if (Behaviour == null) return;

            if (CurrentAction == CustomerAction.Unsure) DetermineNextAction();
        }

        #endregion

        #region behaviour methods

        /// <summary>
        /// Checks run in a fixed priority, and the first match wins. For example, an arrived
        /// customer whose cat interaction has concluded but who has not paid fails Enter, Leave,
        /// InteractWithCat, ReturnToWaitingArea and WaitForService, then matches ShouldPay and goes
        /// to WaitForReward.
        /// </summary>
        private void DetermineNextAction()
        {
            if (ShouldEnter())
            {
                SetCurrentAction(CustomerAction.Enter);
                return;
            }
            
            // Leave is tested before Pay, so a customer who has paid is never sent to pay again.
            if (ShouldLeave())
            {
                SetCurrentAction(CustomerAction.Leave);
                return;
            }

            if (ShouldInteractWithCat())
            {
                SetCurrentAction(CustomerAction.InteractWithCat);
                return;
            }

            // Tested before WaitForService because it is the same condition plus being outside the
            // waiting area. A customer with no interaction walks back first and only waits once
            // inside the area.
            if (ShouldReturnToWaitingArea())
            {
                SetCurrentAction(CustomerAction.MoveToWaitingArea);
                return;
            }

            if (ShouldWaitForService())
            {
                SetCurrentAction(CustomerAction.WaitForService);
                return;
            }

            if (ShouldPay())
            {
                SetCurrentAction(CustomerAction.WaitForReward);
                return;
            }

            // Also stores the chosen point in TargetPoint, which the MoveToPoint case then walks
            // to.
            if (FindRandomValidPoint())
            {
                SetCurrentAction(CustomerAction.MoveToPoint);
                return;
            }

            SetCurrentAction(CustomerAction.Wait);
        }

        /// <summary>
        /// Ignores calls before Setup, while the behaviour is inactive, or when the action is
        /// unchanged. Because of that, asking twice for the same action neither restarts nor stops
        /// its coroutine.
        /// </summary>
        public void SetCurrentAction(CustomerAction action)
        {
            if (Behaviour == null) return;
            if (!Behaviour.isActiveAndEnabled) return;
            if (action == CurrentAction) return;

            // Stops only a coroutine kept in _currentRunningCoroutine. Coroutines started in the
            // other cases are not tracked here.
            if (_currentRunningCoroutine != null) Behaviour.StopCoroutine(_currentRunningCoroutine);

            CurrentAction = action;

            switch (CurrentAction)
            {
                case CustomerAction.Enter:
                    // Opens the café door as the customer comes in.
                    _doorAnimator.StartOpenDoor(0.8f, true);
                    Behaviour.StartCoroutine(RunEnter());
                    break;
                case CustomerAction.WaitForService:
                    Behaviour.StartCoroutine(RunWaitForService());
                    break;
                case CustomerAction.MoveToWaitingArea:
                    Behaviour.StartCoroutine(RunReturnToWaitingArea());
                    break;
                case CustomerAction.Wait:
                    // Idles for 3 seconds.
                    _currentRunningCoroutine = Behaviour.StartCoroutine(RunWait(3f));
                    break;
                case CustomerAction.Excited:
                    _currentRunningCoroutine = Behaviour.StartCoroutine(RunReactToKittenEvent(1.5f));
                    break;
                case CustomerAction.MoveToPoint:
                    // Starts the walk directly, with no coroutine, using the point
                    // FindRandomValidPoint stored.
                    BeginWalkToPoint(TargetPoint);
                    break;
                case CustomerAction.InteractWithCat:
                    _currentRunningCoroutine = Behaviour.StartCoroutine(RunInteractWithCat());
                    break;
                case CustomerAction.InteractWithKitten:
                    _currentRunningCoroutine = Behaviour.StartCoroutine(RunInteractWithKitten());
                    break;
                case CustomerAction.WaitForReward:
                    Behaviour.StartCoroutine(RunWaitForReward());
                    break;
                case CustomerAction.Leave:
                    Behaviour.StartCoroutine(RunLeave());
                    break;
                case CustomerAction.ReactToPlayfulCat:
                    Behaviour.StartCoroutine(RespondToPlayfulCat());
                    break;
                default:
                    break;
            }
        }


        #endregion

        #region determine actions

        private bool ShouldEnter()
        {
            // True until RunEnter or WaitForDestination sets Arrived.
            if (!_customerInstance.Arrived) return true;

            return false;
        }

        private bool ShouldPositionForKittenEvent()
        {
            return false;
        }

        private bool ShouldReactToKittenEvent()
        {
            return false;
        }

        private bool ShouldWaitForKittenInteraction()
        {
            return false;
        }

        private bool ShouldFarewellKittens()
        {
            return false;
        }

        /// <summary>
        /// The "as" cast returns null for kitten interactions, so only an unfinished, unsuspended
        /// cat interaction keeps the customer with the cat.
        /// </summary>
        private bool ShouldInteractWithCat()
        {
            if (InteractionInstance as CatInteractionInstance != null && !InteractionInstance.InteractionHasConcluded && !InteractionInstance.InteractionIsSuspended)
            {
                return true;
            }
            return false;
        }

        private bool ShouldInteractWithKitten()
        {
            return false;
        }

        private bool ShouldReturnToWaitingArea()
        {
            if (ShouldWaitForService() && !_waitingAreaBounds.IsPointInBounds(Behaviour.transform.position))
            {
                return true;
            }

            return false;
        }

        private bool ShouldWaitForService()
        {
            // Any interaction, cat or kitten, finished or not, ends waiting for service.
            if (InteractionInstance == null) return true;

            return false;
        }

        private bool FindRandomValidPoint()
        {
            // Always returns true after storing the point.
            Vector2 point = _navigationManager.FindRandomPointInWorldArea();
            TargetPoint = point;

            return true;
        }

        private bool ShouldGiveUpWaitingAndLeave()
        {
            return false;
        }

        private bool ShouldLeave()
        {
            // Paid is set only in Pay, so this holds after the concluded interaction has been paid
            // for.
            if (HasConcludedCatInteraction() && _customerInstance.Paid)
            {
                return true;
            }

            return false;
        }

        private bool ShouldPay()
        {
            if (HasConcludedCatInteraction() && !_customerInstance.Paid)
            {
                return true;
            }

            return false;
        }

        public bool HasConcludedCatInteraction()
        {
            // Concluded cat interactions only. A kitten interaction never counts here.
            if (InteractionInstance as CatInteractionInstance != null && (InteractionInstance as CatInteractionInstance).InteractionHasConcluded)
            {
                return true;
            }
            return false;
        }

        #endregion

        #region get times

        public TimeSpan GetTargetTotalTime()
        {
            return _customerInstance.TotalSessionTargetTime;
        }

        /// <summary>
        /// Wall time since the session started, taken from the time manager. It keeps growing past
        /// the target.
        /// </summary>
        public TimeSpan GetTotalInteractionTime()
        {
            return _timeManager.GetTime() - _customerInstance.SessionStartTime;
        }

        public TimeSpan GetRemainingTotalInteractionTime()
        {
            // Becomes negative once the session runs past its target.
            return GetTargetTotalTime() - GetTotalInteractionTime();
        }

        /// <summary>
        /// Equals NextInteractionTarget minus the capped elapsed time, so it is zero once the
        /// target has passed.
        /// </summary>
        public TimeSpan GetRemainingCurrentInteractionTime()
        {
            TimeSpan found = GetCurrentInteractionTime();
            return _customerInstance.NextInteractionTarget - found;
        }

        /// <summary>
        /// Elapsed time since CurrentInteractionStartTime, capped at NextInteractionTarget. For
        /// example, with a start of 10:00 and a target of 5 minutes, 10:03 gives 5 - (10:05 -
        /// 10:03) = 3 minutes, and 10:07 gives the cap of 5 minutes.
        /// </summary>
        public TimeSpan GetCurrentInteractionTime()
        {
            DateTime target = _customerInstance.CurrentInteractionStartTime + _customerInstance.NextInteractionTarget;

            if (_timeManager.GetTime() > target)
            {
                return _customerInstance.NextInteractionTarget;
            }
            else
            {
                return _customerInstance.NextInteractionTarget - (target - _timeManager.GetTime());
            }
        }

        /// <summary>
        /// Reached exactly at the target as well, because the comparison is &gt;=.
        /// </summary>
        public bool HasReachedTotalTimeTarget()
        {
            if (GetTotalInteractionTime() >= GetTargetTotalTime())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns a fraction capped at 1. For example, 30 of 60 minutes gives 0.5, and 90 minutes
        /// is clamped to 60, giving 1.0. The division is in doubles, so a zero target yields NaN
        /// instead of an exception.
        /// </summary>
        public double GetTotalTimeProgress()
        {
            TimeSpan interactionTimeElapsed = GetTotalInteractionTime();
            TimeSpan sessionLength = GetTargetTotalTime();

            if (interactionTimeElapsed > sessionLength)
            {
                interactionTimeElapsed = sessionLength;
            }

            return interactionTimeElapsed.TotalSeconds / sessionLength.TotalSeconds;
        }
        
        #endregion

        #region run coroutines

        IEnumerator RunEnter()
        {
            // Places the customer at the door. Arrival is then decided by HasReachedTarget on the
            // behaviour's movement.
            Behaviour.transform.position = _navigationManager.GetDoorPosition();
            (Behaviour as CustomerBehaviour).CustomerTimer.SetWidgetActive(false);
            _customerInstance.ArriveTime = _timeManager.GetTime();

            bool wavedHello = false;

            _customerManager.ShuffleWaitingCustomers();
            
            while (!Behaviour.HasReachedTarget)
            {
                // The entry animation plays once, on the first frame of the loop.
                if (!wavedHello)
                {
                    (Animator as CustomerAnimator).PlayAnimationOneShot("Walk_Enter");
                    wavedHello = true;
                }

                yield return null;
            }

            // Setting Arrived makes ShouldEnter false, so the Unsure that follows leads to the
            // next decision instead of another entry.
            _customerInstance.Arrived = true;
            CurrentAction = CustomerAction.Unsure;
        }

        IEnumerator RunReturnToWaitingArea()
        {
            // Checks HasReachedTarget every frame, then hands control back to DetermineNextAction.
            _customerManager.ShuffleWaitingCustomers();
            while (!Behaviour.HasReachedTarget) yield return 0;

            CurrentAction = CustomerAction.Unsure;
        }

        /// <summary>
        /// Runs each frame for as long as the customer has no interaction. It drives three things:
        /// the reaction to a cat dragged from the scroll view, the drag hint, and the tap hint.
        /// When an interaction arrives, the loop ends and both hints are hidden.
        /// </summary>
        IEnumerator RunWaitForService()
        {
            Animator.SetMode(AnimationMode.Idle);

            _startedWaitingTime = _timeManager.GetTime();

            (_customerInstance.Behaviour as CustomerBehaviour).SetDisplayLevelRenderer(true);

            DisplayThoughtBubble();

            if (_customerManager.VIPCustomerShouldAppearAsVIP(_customerInstance))
            {
                VIPCustomerInstance instance = _customerInstance as VIPCustomerInstance;
                // A customer shown as VIP displays only the traits already unlocked. Everyone else
                // displays the desired traits.
                _thoughtBubbleManager.SetupTraitsForThoughtBubble(BehaviourThoughtBubble, instance.UnlockedTraits);
            }
            else
            {
                _thoughtBubbleManager.SetupTraitsForThoughtBubble(BehaviourThoughtBubble, _customerManager.GetDesiredTraitsForCustomer(_customerInstance));
            }
            
            BehaviourThoughtBubble.SetFocus(false);

            // Limits the overlap reaction to one animation check every 200 ms.
            TimeSpan gracePeriod = TimeSpan.FromMilliseconds(200);

            DateTime tapHintStartWaiting = _startedWaitingTime;
            DateTime dragHintStartedWaiting = _startedWaitingTime;

            // Computed once when waiting starts, so a level-up during the wait does not change it.
            bool playerNeedsDragHint = _inventoryManager.GetPlayerLevel() < 2.5f;

            while (ShouldWaitForService() && !ShouldGiveUpWaitingAndLeave())
            {
                //change animations if being overlapped by catgoryscroll view shifted cat
                if (_scrollViewManager.GetTargetCustomer() == Behaviour as CustomerBehaviour)
                {
                    // Passes when more than 200 ms have gone by since the last reaction. For
                    // example, a reaction at 1.00 s blocks checks until just after 1.20 s.
                    if (_lastOverlapReaction + gracePeriod - _timeManager.GetTime() < TimeSpan.Zero)
                    {
                        _lastOverlapReaction = _timeManager.GetTime();

                        if (_draggingCatInBoundaries)
                        {
                            if (Animator.GetCurrentMode() != AnimationMode.Excited) Animator.SetMode(AnimationMode.Excited);
                        }
                        else
                        {
                            if (Animator.GetCurrentMode() != AnimationMode.Waiting && Animator.GetCurrentMode() != AnimationMode.Wait_No_Pre) Animator.SetMode(AnimationMode.Wait_No_Pre);
                        }
                    }
                }

                //drag hint logic
                if (playerNeedsDragHint && dragHintStartedWaiting + TimeSpan.FromSeconds(10) - _timeManager.GetTime() <= TimeSpan.Zero)
                {
                    if (_scrollViewManager.IsItemSelectionScrollviewOpen())
                    {
                        if (_scrollViewManager.GetTargetCustomer() == Behaviour as CustomerBehaviour)
                        {
                            _dragHint.SetWidgetActive(true);
                        }
                    }
                    else
                    {
                        _dragHint.SetWidgetActive(false);
                    }
                }

                //TAP hint sequence
                double waitTime = 10;
                // Players below level 2.5 get the tap hint after 3 seconds instead of 10.
                if (_inventoryManager.GetPlayerLevel() < 2.5f) waitTime = 3;

                bool hasWaitedForXSeconds = tapHintStartWaiting + TimeSpan.FromSeconds(waitTime) - _timeManager.GetTime() <= TimeSpan.Zero;
                bool noActiveInteractions = _worldManager.GetAllCatInteractions().Count == 0;
                bool noCustomerSelected = _scrollViewManager.GetTargetCustomer() == null;
                bool gameModeIsValid = !_furnitureManager.IsFurnitureModeActive() && !_snapshotModeManager.SnapshotModeIsActive;

                // Any interaction in the world or a selected customer restarts the tap-hint clock.
                // The hint therefore needs an unbroken quiet stretch, and it never shows in
                // furniture or snapshot mode.
                if (!noActiveInteractions || !noCustomerSelected) tapHintStartWaiting = _timeManager.GetTime();

                if (hasWaitedForXSeconds && noActiveInteractions && noCustomerSelected && gameModeIsValid)
                {
                    (Behaviour as CustomerBehaviour).SetTapHintTextActive(true);
                }
                else
                {
                    (Behaviour as CustomerBehaviour).SetTapHintTextActive(false);
                }

                yield return 0;
            }

            // Hides both hints so neither stays up after the customer leaves this state.
            _dragHint.SetWidgetActive(false);
            (Behaviour as CustomerBehaviour).SetTapHintTextActive(false);

            if (ShouldGiveUpWaitingAndLeave())
            {
                SetCurrentAction(CustomerAction.Leave);
            }
            
            yield return 0;
        }

        /// <summary>
        /// Callers report the dragged cat entering or leaving the customer's area. The flag only
        /// affects the animation chosen in RunWaitForService.
        /// </summary>
        public void DraggingCatEnteredBoundaries()
        {
            _draggingCatInBoundaries = true;
        }

        public void DraggingCatLeftBoundaries()
        {
            _draggingCatInBoundaries = false;

        }

        /// <summary>
        /// Shows the reward preview on the cat's hearts for a cat dragged over this customer.
        /// CatSessionDB is expected to hold an entry for the level used, since the session time is
        /// read from it without a null check.
        /// </summary>
        public void DraggingCatOverlappedCustomer(CatInstance cat)
        {
            if (cat == _lastCatDraggedOver) return; //already overlapping

            _lastCatDraggedOver = cat;

            RewardHeartsRenderer catHearts = (cat.Behaviour as CatBehaviour).RewardHeartsRenderer;
            (Behaviour as CustomerBehaviour).NameTag.SetWidgetActive(false);
            catHearts.SetWidgetActive(true);   

            // A customer shown as VIP has session data looked up by the cat's level. Otherwise the
            // customer's desired level is used.
            int levelToUse = _customerManager.VIPCustomerShouldAppearAsVIP(_customerInstance) ? cat.Level : _customerInstance.DesiredLevel;
            CatSessionData sessionDataForLevel = _dataManager.CatSessionDB.Items.FirstOrDefault(i => i.Level == levelToUse);
            CatItemData catItemData = _dataManager.CatsDB.GetByID(cat.ItemID);
            
            int baseReward = _interactionManager.GetBaseRewardForInteraction(_customerInstance, cat);
            // The bonus is 10% of the base reward, rounded up. A base of 25 gives 3, and a base of
            // 10 gives 1.
            int bonusReward = (int)Mathf.Ceil(baseReward * 0.1f);
            TimeSpan sessionTime = sessionDataForLevel.GetSessionTimeForRarity(catItemData.Rarity);
            if (_customerManager.VIPCustomerShouldAppearAsVIP(_customerInstance))
            {
                // A customer shown as VIP always shows a two-hour session, whatever the rarity.
                sessionTime = TimeSpan.FromHours(2);
            }

            // Only the cat's first trait is compared with the customer's desired traits.
            bool catHasDesiredTrait = _customerManager.GetDesiredTraitsForCustomer(_customerInstance).Contains(catItemData.Traits[0]);
            catHearts.OrangeHeart.gameObject.SetActive(false);

            bool doesPlayerKnowAboutCatTraitBonus = false;

            // The orange bonus heart appears only when the player already knows about the match.
            // That is always the case for a normal customer, but a VIP must have unlocked that
            // trait. The trait-match icon below is shown on any match either way.
            if (catHasDesiredTrait)
            {
                //checks if VIP customer is aware that they deserve a bonus for this cat
                if (_customerInstance.IsVIPInstance)
                {
                    VIPCustomerInstance vipInstance = _customerInstance as VIPCustomerInstance;
                    if (vipInstance.UnlockedTraits.Contains(catItemData.Traits[0]))
                    {
                        doesPlayerKnowAboutCatTraitBonus = true;
                    }
                }
                else
                {
                    doesPlayerKnowAboutCatTraitBonus = true;
                }
                
                if(doesPlayerKnowAboutCatTraitBonus)
                {
                    catHearts.OrangeHeart.gameObject.SetActive(true);
                    catHearts.BonusHeartsText.text = bonusReward.ToString();
                }
            }

            catHearts.InteractionTimeText.text = TimeManager.GetFriendlyTimeString(sessionTime);
            catHearts.BaseHeartsText.text = baseReward.ToString();
            catHearts.AlignHearts();

            BehaviourThoughtBubble.SetDisplayTraitMatchIcon(catHasDesiredTrait);
        }

        /// <summary>
        /// Undoes the preview from DraggingCatOverlappedCustomer. Clearing _lastCatDraggedOver lets
        /// the same cat trigger the preview again on its next overlap.
        /// </summary>
        public void DraggingCatLeftCustomer()
        {
            if (_lastCatDraggedOver != null)
            {
                (_lastCatDraggedOver.Behaviour as CatBehaviour).RewardHeartsRenderer.SetWidgetActive(false);
                _lastCatDraggedOver = null;
                BehaviourThoughtBubble.SetDisplayTraitMatchIcon(false);
                (Behaviour as CustomerBehaviour).NameTag.SetWidgetActive(true);
            }
        }

        /// <summary>
        /// Offers a minigame until the cat interaction has 5 seconds or less left, or until
        /// CanRunMinigame is cleared by a tap or by RunInteractWithCat. InteractionInstance must be
        /// a CatInteractionInstance.
        /// </summary>
        IEnumerator RunWaitForMinigame(MinigameType minigameType)
        {
            _minigameManager.SetMinigameWaitingToStart(true);
            DisplayThoughtBubble();
            _thoughtBubbleManager.SetThoughtBubbleAlert(BehaviourThoughtBubble);
            _hintManager.SoftGuidance.SetTargetToGuideTowards(_customerInstance.Behaviour.transform);

            CatInteractionInstance catInteraction = InteractionInstance as CatInteractionInstance;
            // Remaining seconds, truncated, are start + suspended time + session length - now. For
            // example, a start at 12:00 with 2 minutes suspended and a 30-minute session ends at
            // 12:32, so at 12:31 this is 60. If it is already 5 or less, the loop is skipped.
            long timeRemaining = (long)(catInteraction.InteractionStartTime + catInteraction.InteractionSuspendDuration + catInteraction.SessionTime - _timeManager.GetTime()).TotalSeconds;

            CanRunMinigame = true;
            _pendingMinigame = minigameType;

            while (timeRemaining > 5)
            {
                timeRemaining = (long)(catInteraction.InteractionStartTime + catInteraction.InteractionSuspendDuration + catInteraction.SessionTime - _timeManager.GetTime()).TotalSeconds;

                if (!CanRunMinigame) break;

                yield return null;
            }

            _hintManager.SoftGuidance.RemoveTargetToGuideTowards(_customerInstance.Behaviour.transform);
            _minigameManager.SetMinigameWaitingToStart(false);
            CanRunMinigame = false;
            // Clearing the handle lets StartWaitingForMinigame begin a new wait later.
            _minigameCoroutine = null;

            HideThoughtBubble();
            yield return 0;
        }

        public bool IsThoughtBubbleActive()
        {
            if (BehaviourThoughtBubble.isActiveAndEnabled)
            {
                return true;
            }

            return false;
        }

        #endregion

        #region navigation

        /// <summary>
        /// These overloads default to no forced move, no waiting for arrival, and no forced facing.
        /// </summary>
        public void BeginWalkToPoint(Vector2 targetPoint)
        {
            BeginWalkToPoint(targetPoint, false);
        }

        public void BeginWalkToPoint(Vector2 targetPoint, bool forceMove)
        {
            BeginWalkToPoint(targetPoint, forceMove, false);
        }

        public void BeginWalkToPoint(Vector2 targetPoint, bool forceMove, bool waitForEnd)
        {
            BeginWalkToPoint(targetPoint, forceMove, waitForEnd, 0);
        }

        /// <summary>
        /// Rolls one speed factor and applies it to both the movement and the animation, so steps
        /// match distance. BehaviourHasReachedTarget resets the animation speed to 1.
        /// </summary>
        public void BeginWalkToPoint(Vector2 targetPoint, bool forceMove, bool waitForEnd, int forceDirection)
        {
            float movementSpeedModifier = UnityEngine.Random.Range(WalkSpeedLims[0], WalkSpeedLims[1]);
            TargetPoint = targetPoint;
            
            // Re-targets the bubble to the head bone each time a walk starts.
            BehaviourThoughtBubble.SetTargetBone(Behaviour.transform, Animator as AnimatorBase, _customerHeadBoneName);
            Behaviour.BeginMoveToPoint(targetPoint, MovementType.Walk, forceMove, movementSpeedModifier);

            Animator.SetAnimationSpeedModifier(movementSpeedModifier);
            Animator.SetMode(AnimationMode.Walking);

            // Only when waitForEnd is set does arrival mark the customer as arrived, return to
            // Unsure, and apply forceDirection.
            if (waitForEnd)
            {
                Behaviour.StartCoroutine(WaitForDestination(forceDirection));
            }
        }

        public void BeginCarryToPoint(Vector2 targetPoint)
        {
            BeginCarryToPoint(targetPoint, false);
        }

        /// <summary>
        /// Uses the narrower carry speed range and the carrying animation, but the same Walk
        /// movement type. It offers no wait-for-arrival option.
        /// </summary>
        public void BeginCarryToPoint(Vector2 targetPoint, bool forceMove)
        {
            float movementSpeedModifier = UnityEngine.Random.Range(CarrySpeedLims[0], CarrySpeedLims[1]);
            TargetPoint = targetPoint;

            BehaviourThoughtBubble.SetTargetBone(Behaviour.transform, Animator as AnimatorBase, _customerHeadBoneName);
            Behaviour.BeginMoveToPoint(targetPoint, MovementType.Walk, forceMove, movementSpeedModifier);
            Animator.SetAnimationSpeedModifier(movementSpeedModifier);
            Animator.SetMode(AnimationMode.Carrying);
        }

        #endregion

        #region minigame

        public void StartWaitingForMinigame()
        {
            // With no type given, the minigame defaults to Coffee.
            StartWaitingForMinigame(MinigameType.Coffee);
        }

        public void StartWaitingForMinigame(MinigameType type)
        {
            if (_minigameCoroutine == null) _minigameCoroutine = Behaviour.StartCoroutine(RunWaitForMinigame(type));
        }

        #endregion

        #region destination helpers

        /// <summary>
        /// After arrival, forceDirection 1 faces right, 2 faces left, and any other value keeps the
        /// current facing.
        /// </summary>
        IEnumerator WaitForDestination(int forceDirection)
        {
            while (!Behaviour.HasReachedTarget) yield return null;

            _customerInstance.Arrived = true;
            CurrentAction = CustomerAction.Unsure;

            if (forceDirection == 1)
            {
                Animator.SetFaceRight(true);
            }
            else if (forceDirection == 2)
            {
                Animator.SetFaceRight(false);
            }
        }

        #endregion

        #region kitten interaction

        public IEnumerator PositionForKittenEvent()
        {
            yield return 0;
        }

        public IEnumerator RunReactToKittenEvent(float duration)
        {
            yield return 0;
        }

        public IEnumerator RunWaitForKittenInteraction()
        {
            yield return 0;
        }

        public IEnumerator RunFarewellKittens()
        {
            yield return 0;
        }

        #endregion interaction

        #region interaction

        /// <summary>
        /// Hides the bubble and tap hint, turns off the interaction collider, and registers for
        /// minigames. It then polls the interaction every frame.
        /// </summary>
        public IEnumerator RunInteractWithCat()
        {
            HideThoughtBubble();
            (Behaviour as CustomerBehaviour).SetTapHintTextActive(false);
            (Behaviour as CustomerBehaviour).InteractionCollider.enabled = false;

            SetMinigamesEnabled(true);
            CatInteractionInstance catInteraction = InteractionInstance as CatInteractionInstance;

            while (!InteractionInstance.InteractionHasConcluded && !InteractionInstance.InteractionIsSuspended)
            {
                long secondsRemaining = (long)(catInteraction.InteractionStartTime + catInteraction.InteractionSuspendDuration + catInteraction.SessionTime - _timeManager.GetTime()).TotalSeconds;

                // Under 10 seconds left, minigames are deregistered and CanRunMinigame is cleared,
                // which also makes a running RunWaitForMinigame stop.
                if (secondsRemaining < 10)
                {
                    SetMinigamesEnabled(false);
                    CanRunMinigame = false;
                }

                yield return 0;
            }

            SetMinigamesEnabled(false);
            // Hands control back to DetermineNextAction. A concluded interaction leads to Pay or
            // Leave. A suspended one fails every check up to FindRandomValidPoint, so the customer
            // wanders to a random point.
            SetCurrentAction(CustomerAction.Unsure);
        }

        /// <summary>
        /// Holds the kittens until the last one has left, then the customer waits for service again.
        /// </summary>
        public IEnumerator RunInteractWithKitten()
        {
            while (!InteractionInstance.InteractionHasConcluded)
            {
                yield return 0;
            }
            // With no interaction left, the next decision is WaitForService, or a return to the
            // waiting area when the customer is outside it.
            InteractionInstance = null;
            SetCurrentAction(CustomerAction.Unsure);
        }

        /// <summary>
        /// All four must hold: waiting for service, selected, no interaction, and a cat at or above
        /// the desired level.
        /// </summary>
        public bool CanStartCatInteraction(CatInstance catInstance)
        {
            if (CurrentAction == CustomerAction.WaitForService &&
                _customerInstance.Behaviour.IsSelected &&
                InteractionInstance == null &&
                DoesCatMeetsLevelRequirement(catInstance))
            {
                return true;
            }

            return false;
        }

        public bool IsScrollViewTarget()
        {
            // Hard cast, so Behaviour has to be a CustomerBehaviour.
            if (_scrollViewManager.GetTargetCustomer() == (CustomerBehaviour)Behaviour)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// After creating the interaction, a VIP customer may unlock the cat's first trait. With
        /// nothing unlocked yet, only a match with the first desired trait unlocks it. After that,
        /// any desired trait not yet unlocked does. For example, with desired traits [A, B] and
        /// none unlocked, a B cat unlocks nothing, an A cat unlocks A, and then a B cat unlocks B.
        /// </summary>
        public void StartCatInteraction(CatInstance catInstance)
        {
            _worldManager.NewInteraction();
            _customerManager.ResetCustomerArrivalDelay();

            _interactionManager.CreateNewCatInteraction(_customerInstance, catInstance);

            if(_customerInstance.IsVIPInstance)
            {
                VIPCustomerInstance instance = _customerInstance as VIPCustomerInstance;

                CatItemData catItemData = catInstance.Data as CatItemData;
                CatTrait interactingCatTrait = catItemData.Traits[0];

                if (instance.UnlockedTraits.Length == 0)
                {
                    if (_customerManager.GetDesiredTraitsForCustomer(instance)[0] == interactingCatTrait) // if customer likes this cat    
                    {
                        UnlockNewCatTrait(interactingCatTrait);
                    }
                }
                else if (_customerManager.GetDesiredTraitsForCustomer(instance).Contains(interactingCatTrait) && !instance.UnlockedTraits.Contains(interactingCatTrait)) // if customer likes this cat  
                {
                    UnlockNewCatTrait(interactingCatTrait);
                }
            }
        }

        /// <summary>
        /// Appends the trait by copying the array. Duplicates are not checked here; the caller in
        /// StartCatInteraction checks Contains first.
        /// </summary>
        private void UnlockNewCatTrait(CatTrait catTrait)
        {
            if(_customerInstance.IsVIPInstance == false)
            {
                Debug.Log("Can't unlock a trait for non-VIP customer.");
                return;
            }

            Debug.LogFormat("UNLOCKED TRAIT {0}", catTrait.ToString());
            
            VIPCustomerInstance instance = _customerInstance as VIPCustomerInstance;
            
            var traits = instance.UnlockedTraits.ToList();
            traits.Add(catTrait);
            instance.UnlockedTraits = traits.ToArray();

            // Paragraph count is capped at 4, although traits keep being appended.
            if (instance.NoParagraphsUnlocked < 4)
            {
                instance.NoParagraphsUnlocked++;
            }
            
            // Feedback needs a second or later paragraph, a paragraph not yet revealed in the bio,
            // and a finished first session. For example, the first unlock raises paragraphs to 1
            // and shows nothing, while the second raises it to 2 and, with 1 revealed, shows
            // feedback.
            if (instance.NoParagraphsUnlocked > 1 && (instance.NoParagraphsUnlocked > instance.NoFieldsRevealed) && instance.HasDoneFirstSession)
            {
                string template = _localizationManager.GetString("VIP_TRAIT_DISCOVERED_FEEDBACK");
                string traitString = _localizationManager.GetString(_resourceManager.GetLocalizationKeyFromCatTrait(catTrait));
                string feedbackString = string.Format(template, traitString);
                _vipTraitUnlockFeedback.PlayFeedback(feedbackString, _customerBehaviour.transform.position);
                
                _customerBehaviour.StartCoroutine(WaitToOpenBioPanel());
            }
        }

        /// <summary>
        /// Waits 1.5 seconds so the feedback plays before the bio opens. Opening it raises the
        /// event handled in HandleCustomerBioOpened.
        /// </summary>
        IEnumerator WaitToOpenBioPanel()
        {
            yield return new WaitForSeconds(1.5f);

            _customerBehaviour.BioButton.OpenBioDialogue();
        }

        /// <summary>
        /// A waiting customer takes the kitten into a new kitten interaction; one already holding
        /// kittens takes it as well (the interaction refuses more than MAX_KITTENS).
        /// </summary>
        public bool TryStartKittenInteraction(KittenInstance kittenInstance)
        {
            if (InteractionInstance == null)
            {
                new KittenInteractionInstance(_interactionManager, _timeManager, _furnitureManager, _dataManager, _collectibleManager, null, _customerInstance, kittenInstance);
                SetCurrentAction(CustomerAction.InteractWithKitten);
                return true;
            }
            // For a cat interaction the "as" cast yields null, so a customer busy with a cat turns
            // the kitten away.
            KittenInteractionInstance kittenInteraction = InteractionInstance as KittenInteractionInstance;
            if (kittenInteraction == null)
            {
                return false;
            }
            kittenInteraction.AddKittenToInteraction(kittenInstance);
            return true;
        }

        /// <summary>
        /// Equal levels qualify. For example, with a desired level of 3, a level 3 cat passes and a
        /// level 2 cat does not.
        /// </summary>
        public bool DoesCatMeetsLevelRequirement(CatInstance catInstance)
        {
            if (catInstance.Level >= _customerInstance.DesiredLevel)
            {
                return true;
            }

            return false;
        }

        #endregion

        #region non-actions

        IEnumerator RunWait(float waitTime)
        {
            // Idles for waitTime seconds, then sets CurrentAction to Wait.
            Animator.SetMode(AnimationMode.Idle);
            yield return new WaitForSeconds(waitTime);
            CurrentAction = CustomerAction.Wait;
        }

        /// <summary>
        /// Waits one frame, then pays and leaves. Clearing CanRunMinigame first means a tap during
        /// departure no longer starts a minigame.
        /// </summary>
        IEnumerator RunWaitForReward()
        {
            yield return 0;
            CanRunMinigame = false;
            Pay();
            SetCurrentAction(CustomerAction.Leave);
        }

        /// <summary>
        /// Walks to the door, then tears down the cat interaction and removes the customer through
        /// CustomerManager.
        /// </summary>
        public IEnumerator RunLeave()
        {
            HideThoughtBubble();

            BeginWalkToPoint(_navigationManager.GetDoorPosition());
            
            bool hasWavedGoodbye = false;

            while (!Behaviour.HasReachedTarget)
            {
                // The leaving animation plays once, on the first frame the customer is inside the
                // waiting-area bounds on the way out.
                if (!hasWavedGoodbye && _waitingAreaBounds.IsPointInBounds(Behaviour.transform.position))
                {
                    Animator.SetMode(AnimationMode.Leaving);
                    hasWavedGoodbye = true;
                }
                yield return 0;
            }

            CatInteractionInstance catInteractionInstance = InteractionInstance as CatInteractionInstance;
            // Runs only after the door is reached, so the interaction lasts for the whole walk
            // out.
            _interactionManager.DestroyCatInteractionInstance(catInteractionInstance);

            _customerManager.RemoveCustomer(Behaviour.ItemInstance as CustomerInstance);
            _doorAnimator.StartOpenDoor(0.8f, false);
            SetCurrentAction(CustomerAction.Unsure);
        }

        #endregion

        #region public API

        /// <summary>
        /// The response depends on the current action. The WaitForService and WaitForReward cases
        /// return early. Any other action falls through to the minigame check, which starts the
        /// pending minigame when one is being offered.
        /// </summary>
        public void HandleBehaviourTap()
        {
            switch (CurrentAction)
            {
                case CustomerAction.WaitForService:
                    // A tap restarts the customer's waiting time.
                    _startedWaitingTime = _timeManager.GetTime();
                    _scrollViewManager.OpenCloseAllWindowsContainer();
                    _scrollViewManager.SetTargetCustomer(Behaviour as CustomerBehaviour);
                    
                    if(!_scrollViewManager.IsItemSelectionScrollviewOpen())
                    {
                        // The item selection view is left alone: hiding it would clear the target
                        // customer just set, and the cat list below is opened for that customer.
                        _menuManager.DeselectAllButtons(false);
                        _scrollViewManager.OpenScrollView(ItemType.Cats, FurnitureType.Normal);
                    }
                    else
                    {
                        _scrollViewManager.HideScrollView(true);
                    }
                    
                    // Only the customer still targeted after the open or hide above switches to
                    // the waiting pose with a focused bubble.
                    if (_scrollViewManager.GetTargetCustomer() == Behaviour as CustomerBehaviour)
                    {
                        SetWaiting();
                    }
                    return;

                case CustomerAction.WaitForReward:
                    // Tapping during WaitForReward pays at once, without waiting for
                    // RunWaitForReward.
                    Pay();
                    return;

                case CustomerAction.InteractWithCat:
                    // Without a pending minigame, a tap shows the timer and name tag for 4
                    // seconds.
                    if(!CanRunMinigame)
                    {
                        float peekTime = 4f;

                        (Behaviour as CustomerBehaviour).CustomerTimer.PeekAtWidget(peekTime);
                        (Behaviour as CustomerBehaviour).NameTag.PeekAtWidget(peekTime);
                    }

                    break;
            }
            
            if (CanRunMinigame)
            {
                HideThoughtBubble();
                _hintManager.SoftGuidance.RemoveTargetToGuideTowards(_customerInstance.Behaviour.transform);
                // The offer is consumed even in furniture mode, where no minigame is created.
                CanRunMinigame = false;

                if (!_furnitureManager.IsFurnitureModeActive())
                {
                    _minigameManager.CreateMinigame(_customerInstance, _pendingMinigame);
                }
            }
        }

        /// <summary>
        /// Puts the customer in the waiting animation, focuses the bubble and shows the name tag.
        /// </summary>
        void SetWaiting()
        {
            Animator.SetMode(AnimationMode.Waiting);
            BehaviourThoughtBubble.SetFocus(true);
            (Behaviour as CustomerBehaviour).NameTag.SetWidgetActive(true);
        }

        /// <summary>
        /// Hides the scroll view and re-applies the waiting look only if this customer is still the
        /// target afterwards.
        /// </summary>
        public void HandleBackButton()
        {
            _scrollViewManager.HideScrollView(true);

            if (_scrollViewManager.GetTargetCustomer() == Behaviour as CustomerBehaviour)
            {
                SetWaiting();
            }
        }

        public override void BehaviourHasReachedTarget()
        {
            // Undoes the random animation speed applied when the walk or carry began.
            Animator.SetAnimationSpeedModifier(1);
        }

        /// <summary>
        /// Clears selection visuals, the interaction collider and the name tag. A customer still
        /// waiting for service goes back to idle.
        /// </summary>
        public void Deselect()
        {
            (Behaviour as CustomerBehaviour).SetGlowActive(false);
            (Behaviour as CustomerBehaviour).IsSelected = false;
            (Behaviour as CustomerBehaviour).InteractionCollider.enabled = false;
            (Behaviour as CustomerBehaviour).NameTag.SetWidgetActive(false);
            _scrollViewManager.CloseCloseAllWindowsContainer();
            BehaviourThoughtBubble.SetFocus(false);

            if (CurrentAction == CustomerAction.WaitForService) Animator.SetMode(AnimationMode.Idle);
        }

        /// <summary>
        /// Set through SetRewardAmount. Pay pays out the base amount, and RunPayBonus pays out the
        /// bonus amount.
        /// </summary>
        public int InteractionBaseReward;
        public int InteractionBonusReward;

        public void SetRewardAmount(int baseAmount, int bonusAmount)
        {
            InteractionBaseReward = baseAmount;
            InteractionBonusReward = bonusAmount;
        }

        /// <summary>
        /// Requires the interaction to be a CatInteractionInstance. Setting Paid makes ShouldLeave
        /// true on the next decision.
        /// </summary>
        void Pay()
        {
            bool doParticles = false;
            // Particles play only for a VIP whose paragraph count has reached 4, the cap set in
            // UnlockNewCatTrait.
            if (_customerInstance.IsVIPInstance && (_customerInstance as VIPCustomerInstance).NoParagraphsUnlocked == 4) doParticles = true; 

            _customerInstance.Paid = true;
            CatInstance ci = (InteractionInstance as CatInteractionInstance)._catInstance;
            _collectibleManager.CreateCollectible(Currency.Hearts, InteractionBaseReward, Behaviour.transform.position, false, _customerManager.GetCustomerParts(_customerInstance), ci.ItemID, _customerManager.GetCustomerName(_customerInstance), (InteractionInstance as CatInteractionInstance).SessionTime, doParticles);
            (Behaviour as CustomerBehaviour).CustomerTimer.SetWidgetActive(false);
        }

        bool ShouldPayBonus()
        {
            // True once per customer, and only when a positive bonus was set.
            return !_customerInstance.PaidBonus && InteractionBonusReward > 0 ? true : false;
        }

        public void RunPayBonus(CatBehaviour cat)
        {
            if(ShouldPayBonus())
            {
                // The bonus collectible spawns at the cat's orange heart and is tagged with that
                // cat's ID. PaidBonus then blocks any second payout.
                Vector2 target = cat.RewardHeartsRenderer.OrangeHeart.transform.position;

                CollectibleBehaviour cd = _collectibleManager.CreateCollectible(Currency.Hearts, InteractionBonusReward, target, true);
                cd.CollectibleInstance.CatID = (cat.ItemInstance as CatInstance).ItemID;
                cd.SetAmountTextForBonusHearts();
                cd._itemIcon.sprite = _resourceManager.GetSpriteFromCurrency("HeartOrange");
                cd.IconLock = true;
                _customerInstance.PaidBonus = true;
            }
        }

        /// <summary>
        /// Turns the customer to face the cat. If the customer is already reacting,
        /// SetCurrentAction ignores the repeat, so the current reaction is not restarted.
        /// </summary>
        public void CatActingPlayfulToThisCustomer(bool shouldFaceRight)
        {
            (Animator as CustomerAnimator).SetFaceRight(shouldFaceRight);
            SetCurrentAction(CustomerAction.ReactToPlayfulCat);
        }

        public bool RespondingToPlayfulCat;
        /// <summary>
        /// Holds the flag for exactly the listen animation's duration, then returns to Unsure.
        /// </summary>
        IEnumerator RespondToPlayfulCat()
        {
            RespondingToPlayfulCat = true;
            yield return new WaitForSeconds((Animator as CustomerAnimator).PlayAnimationAndGetDuration("Talk_Listen"));
            RespondingToPlayfulCat = false;
            SetCurrentAction(CustomerAction.Unsure);
        }

        /// <summary>
        /// Every subscribed customer receives the event, so it filters on its own instance. For
        /// example, with 3 paragraphs unlocked and 2 revealed, FadeInFields receives 2 and the
        /// revealed count becomes 3.
        /// </summary>
        void HandleCustomerBioOpened(CustomerBioPanel bioPanel)
        {
            if (_customerInstance.IsVIPInstance && bioPanel.CustomerInstance == _customerInstance)
            {
                VIPCustomerInstance instance = _customerInstance as VIPCustomerInstance;

                if (instance.NoFieldsRevealed < instance.NoParagraphsUnlocked && instance.HasDoneFirstSession)
                {
                    bioPanel.FadeInFields(instance.NoParagraphsUnlocked - 1);
                    instance.NoFieldsRevealed = instance.NoParagraphsUnlocked;
                }
            }
        }

        /// <summary>
        /// Re-targets the head bone after the base class shows the bubble.
        /// </summary>
        public override void DisplayThoughtBubble()
        {
            base.DisplayThoughtBubble();
            BehaviourThoughtBubble.SetTargetBone(Behaviour.transform, Animator as CustomerAnimator, _customerHeadBoneName);
        }

        #endregion

        #region interrupts

        public void MoveInterrupt()
        {
            Behaviour.CancelMove();
        }

        public void AnimatorInterrupt()
        {
            Animator.SetMode(AnimationMode.Idle);
        }

        public void AIInterrupt()
        {
            // Sets the field directly, so no coroutine is stopped or started. The next Tick
            // re-decides from Unsure.
            CurrentAction = CustomerAction.Unsure;
        }

        /// <summary>
        /// Cancels movement, resets to idle and forces a fresh decision, in that order.
        /// </summary>
        public void FullInterrupt()
        {
            MoveInterrupt();
            AnimatorInterrupt();
            AIInterrupt();
        }


        #endregion

        #region minigames

        /// <summary>
        /// Registers a normal customer for the four food minigames. A VIP is never registered, and
        /// disabling, or enabling for a VIP, deregisters all of them.
        /// </summary>
        public override void SetMinigamesEnabled(bool enabled)
        {
            if (enabled && !_customerInstance.IsVIPInstance)
            {
                _minigameManager.RegisterForMinigame(MinigameType.Coffee, _customerInstance);
                _minigameManager.RegisterForMinigame(MinigameType.MakeSalad, _customerInstance);
                _minigameManager.RegisterForMinigame(MinigameType.MakeSundae, _customerInstance);
                _minigameManager.RegisterForMinigame(MinigameType.MakeSmoothie, _customerInstance);
            }
            else
            {
                _minigameManager.DeregisterForAllMinigames(_customerInstance);
            }
        }

        #endregion

        #region setup / cleanup

        /// <summary>
        /// Zenject factory used to create CustomerAI instances with the injected dependencies.
        /// </summary>
        public class Factory : Factory<CustomerAI> { }

        /// <summary>
        /// Removes the furniture and snapshot handlers added in Setup, then deregisters from
        /// minigames. It does nothing before Setup.
        /// </summary>
        public override void Unsubscribe()
        {
            if (Behaviour == null) return;

            _furnitureManager.OnFurnitureModeSet -= Behaviour.HandleFurnitureModeSet;
            _snapshotModeManager.OnSnapshotModeEntered -= Behaviour.HandleSnapshotModeEntered;
            _snapshotModeManager.OnSnapshotModeExited -= Behaviour.HandleSnapshotModeExited;

            SetMinigamesEnabled(false);
        }

        public override void Release()
        {
            // Stops movement and animation and resets the action before dropping the interaction,
            // so the next decision starts clean.
            FullInterrupt();
            InteractionInstance = null;
            base.Release();
        }

        #endregion
    }
}
