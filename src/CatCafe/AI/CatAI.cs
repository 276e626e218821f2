/*
 * Drives one cat's autonomous behaviour in the café as a state machine over CatAction. Tick waits
 * until interactions are loaded and, whenever the action is Unsure, DetermineNextAction rolls
 * weighted chances to choose the next action. SetCurrentAction then starts the matching coroutine
 * on the cat's behaviour. Each coroutine walks, animates and waits, then hands control back by
 * returning the action to Unsure. Minigame and mini-interaction requests from outside preempt this
 * loop through separate coroutine handles and shared flags, and taps forwarded to
 * HandleBehaviourTap complete them. Injected managers supply navigation, furniture occupancy,
 * minigame registration, time and hints.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Runaway.Extensions;
using CatCafe.Animators;
using CatCafe.Behaviours;
using CatCafe.Behaviours.EntityGroups;
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Managers;
using Spine;
using Spine.Unity;
using UnityEngine;
using Zenject;
using Bone = Spine.Bone;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using CatCafe.UI;

namespace CatCafe.AI
{
    public class CatAI : AIBase
    {
        /// <summary>
        /// Destination of the current movement. It is written by FindRandomValidPoint and by every
        /// Begin*ToPoint call that is not blocked, and Wander reads it.
        /// </summary>
        public Vector2 TargetPoint;
        public Vector2 TargetOffset = new Vector2(-0.8f, 0.0f);

        /// <summary>
        /// Each P_ constant is a probability compared against Random.value in [0, 1], so for
        /// example 0.15 means roughly 15% of rolls pass.
        /// </summary>
        public const float P_SCRATCH = 0.15f;

        public const float P_SLEEP_FURNITURE = 0.2f;
        private const float P_INTERACTIVE_FURNITURE = 0.25f;

        public const float P_RUN = 0.2f;

        private const float P_ACT_PLAYFUL = 0.2f;
        private const float P_ACT_GOOFY = 0.3f;

        /// <summary>
        /// Seconds a Brush or GiveCatTreat request stays open, measured on the TimeManager clock
        /// rather than frame time.
        /// </summary>
        private const int MAX_SECS_TO_WAIT_FOR_MINIGAME = 25;

        private const float P_SLEEP = 0.2f;
        /// <summary>
        /// RunWait picks one of these rest durations: SLEEP_FOR_SECONDS when its P_SLEEP roll
        /// passes, otherwise SIT_IDLE_SECONDS.
        /// </summary>
        private const float SLEEP_FOR_SECONDS = 30f;
        private const float SIT_IDLE_SECONDS = 8f;

        /// <summary>
        /// Bounds for Random.Range with floats, so interaction time falls anywhere between 8 and 16
        /// seconds.
        /// </summary>
        private const float FURNITURE_INTERACT_MIN_SECONDS = 8f;
        private const float FURNITURE_INTERACT_MAX_SECONDS = 16f;

        /// <summary>
        /// Unsure is the idle signal: Tick calls DetermineNextAction only while this holds Unsure.
        /// Coroutines either write it directly when they finish or go through SetCurrentAction.
        /// </summary>
        protected CatAction _currentAction;

        public CatAction CurrentAction
        {
            get
            {
                return _currentAction;
            }
            set
            {
                _currentAction = value;
            }
        }

        public FurnitureInteraction TargetFurnitureInteraction;

        public InteractionInstance InteractionInstance;

        /// <summary>
        /// Offset from a CatSleep_Backing point to the spot 0.8 units below it, where the cat
        /// stands before stepping onto the point and after leaving it.
        /// </summary>
        private Vector2 SleepBackingOffsetVector = new Vector2(0, -0.8f);

        /// <summary>
        /// Scratch point chosen by RunScratchPost and read by StartNodeInteraction, which clears it
        /// afterwards.
        /// </summary>
        private FurnitureInteraction _interactNode;

        protected ThoughtBubbleManager _thoughtBubbleManager;
        protected CatBehaviour _catBehaviour;
        protected WorldManager _worldManager;
        protected NavigationManager _navigationManager;
        protected FurnitureManager _furnitureManager;
        protected TimeManager _timeManager;
        protected MinigameManager _minigameManager;
        protected CatInstance _catInstance;
        protected HintsManager _hintManager;
        protected MinigameInitiatorManager _minigameInitiatorManager;
        protected FurnitureRoot _furnitureRoot;
        protected CollectibleManager _collectibleManager;
        protected WorldBounds _worldBounds;
        protected SnapshotModeManager _snapshotModeManager;
        protected StartableManager _startableManager;
        protected InteractionManager _interactionManager;

        /// <summary>
        /// Handle of the coroutine for the current action. SetCurrentAction stops it on every
        /// action change.
        /// </summary>
        protected Coroutine _currentRunningCoroutine;
        /// <summary>
        /// Minigame and mini-interaction waits run on their own handles, so the action change that
        /// SetCurrentAction makes when they start does not stop them.
        /// </summary>
        protected Coroutine _minigameCoroutine;
        protected Coroutine _miniInteractionCoroutine;

        protected MiniInteraction _currentMiniInteraction;

        /// <summary>
        /// Stays false until the first action change, which lets Wander add a random start-up delay
        /// only for a cat's first action.
        /// </summary>
        private bool _hasDoneInitialAction = false;
        /// <summary>
        /// Set after wandering or acting goofy. While it is set, DetermineNextAction chooses Wait,
        /// and RunWait clears it, so a move is normally followed by a rest.
        /// </summary>
        protected bool _isTired = false;
        /// <summary>
        /// True only while RunWaitForMinigame is waiting. A tap clears it to accept the minigame,
        /// which also ends the wait loop.
        /// </summary>
        private bool _canRunMinigame;
        private bool _isWaitingForMiniInteraction;

        /// <summary>
        /// Spine bone looked up by _catHeadName in Setup. Reward hearts, the thought bubble and the
        /// hovering collectible are anchored to it.
        /// </summary>
        private Bone _catHead;
        private string _catHeadName = "Head";
        protected CollectibleAI _hoveringCollectible;

        /// <summary>
        /// Minigame type stored by RunWaitForMinigame so that HandleBehaviourTap knows which
        /// minigame to create.
        /// </summary>
        private MinigameType _pendingMinigame;

        /// <summary>
        /// Zenject calls this injection method to store the managers. Setup, which dereferences
        /// them, must run afterwards.
        /// </summary>
        [Inject]
        public void Initialise(WorldManager worldManager, NavigationManager navigationManager, FurnitureManager furnitureManager, ThoughtBubbleManager thoughtBubbleManager, TimeManager timeManager, MinigameManager minigameManager, HintsManager hintManager, MinigameInitiatorManager minigameInitiatorManager, FurnitureRoot furnitureRoot, CollectibleManager collectibleManager, WorldBounds worldBounds, SnapshotModeManager snapshotModeManager, StartableManager startableManager, InteractionManager interactionManager)
        {
            _worldManager = worldManager;
            _navigationManager = navigationManager;
            _furnitureManager = furnitureManager;
            _timeManager = timeManager;
            _minigameManager = minigameManager;
            _hintManager = hintManager;
            _minigameInitiatorManager = minigameInitiatorManager;
            _furnitureRoot = furnitureRoot;
            _collectibleManager = collectibleManager;
            _worldBounds = worldBounds;
            _snapshotModeManager = snapshotModeManager;
            _startableManager = startableManager;
            _interactionManager = interactionManager;

            _thoughtBubbleManager = thoughtBubbleManager;
        }

        /// <summary>
        /// Must run after Behaviour and Animator are assigned. It casts both to their cat types,
        /// builds the hidden thought bubble, anchors the reward hearts 1 unit above the head bone
        /// and registers for all minigames.
        /// </summary>
        public void Setup()
        {
            _catBehaviour = (CatBehaviour)Behaviour;
            _catInstance = (CatInstance)Behaviour.ItemInstance;

            BehaviourThoughtBubble = _thoughtBubbleManager.CreateEmptyThoughtBubble(Behaviour);
            BehaviourThoughtBubble.BoneOffset = new Vector2(P_ACT_GOOFY, 1f);
            BehaviourThoughtBubble.BubbleOffset = new Vector2(P_ACT_GOOFY, 1.5f);
            BehaviourThoughtBubble.SetTarget(Behaviour.transform);
            HideThoughtBubble();

            // FirstOrDefault leaves _catHead null when no bone is named "Head".
            _catHead = (Animator as CatAnimator).SkeletonAnimation.Skeleton.Bones.Where(i => i.Data.Name == _catHeadName).FirstOrDefault();
            _catBehaviour.RewardHeartsRenderer.StartFollowBehaviour(_catBehaviour, _catHead, new Vector2(0, 1));

            SetMinigamesEnabled(true);

            _furnitureManager.OnFurnitureModeSet += BehaviourThoughtBubble.HandleFurnitureModeSet;

            _snapshotModeManager.OnSnapshotModeEntered += Behaviour.HandleSnapshotModeEntered;
            _snapshotModeManager.OnSnapshotModeExited += Behaviour.HandleSnapshotModeExited;

            // The handler is subscribed and then called once with the current mode, so the
            // behaviour matches furniture mode before the first event arrives.
            _furnitureManager.OnFurnitureModeSet += HandleFurnitureModeSet;
            HandleFurnitureModeSet(_furnitureManager.IsFurnitureModeActive());
        }

        /// <summary>
        /// Does nothing until interactions are loaded, and logs on every tick while waiting. After
        /// that it only reacts when the action is Unsure, because running actions are advanced by
        /// coroutines and not by ticks.
        /// </summary>
        public override void Tick(float deltaTime)
        {
            if (!_interactionManager.InteractionsLoaded)
            {
                Debug.Log("Waiting for interactions to load");
                return;
            }

            if (_currentAction == CatAction.Unsure)
            {
                DetermineNextAction();
            }
        }

        public void MoveInterrupt()
        {
            (Behaviour as CatBehaviour).CancelMove();
        }

        public void AIInterrupt()
        {
            SetCurrentAction(CatAction.Unsure);
        }

        public void AnimatorInterrupt()
        {
            Animator.SetMode(AnimationMode.Idle);
        }

        /// <summary>
        /// Stops movement, resets the action to Unsure and idles the animator. It also frees the
        /// targeted furniture point, but it keeps the TargetFurnitureInteraction reference.
        /// </summary>
        public void FullInterrupt()
        {
            MoveInterrupt();
            AIInterrupt();
            AnimatorInterrupt();

            if (TargetFurnitureInteraction != null)
            {
                TargetFurnitureInteraction.Occupied = false;
            }
        }

        /// <summary>
        /// Checks run in priority order, and each random check is an independent roll made only if
        /// every earlier one failed. For a cat that is not tired and has neither the Playful nor
        /// the Goofy first trait, with free sleep spots: interact 0.25, sleep 0.75×0.2 = 0.15,
        /// scratch 0.75×0.8×0.15 = 0.09, wander 0.51.
        /// </summary>
        public virtual void DetermineNextAction()
        {
            
            if (_catBehaviour.IsDragging)
            {
                SetCurrentAction(CatAction.Disabled);
            }
            else if (InteractionInstance != null)
            {
                SetCurrentAction(CatAction.InteractWithCustomer);
            }
            else if (_isTired)
            {
                SetCurrentAction(CatAction.Wait);
            }
            else if (WantsToInteractWithInteractiveFurniture())
            {
                SetCurrentAction(CatAction.InteractWithFurniture);
            }
            else if (WantsToSleepOnFurniture())
            {
                SetCurrentAction(CatAction.SleepOnFurniture);
            }
            else if (WantsToScratchPost())
            {
                SetCurrentAction(CatAction.ScratchPost);
            }
            else if (ShouldActPlayful())
            {
                SetCurrentAction(CatAction.ActPlayful);
            }
            else if (ShouldActGoofy())
            {
                SetCurrentAction(CatAction.ActGoofy);
            }
            else if (FindRandomValidPoint())
            {
                SetCurrentAction(CatAction.MoveToPoint);
            }
            else
            {
                SetCurrentAction(CatAction.Wait);
            }
        }

        /// <summary>
        /// Ignores a request for the action that is already current. Otherwise it stops the running
        /// coroutine, runs exit handling for the old action, stores the new one and starts its
        /// coroutine. Actions without a case, such as Unsure, WaitForMinigame and
        /// WaitForMiniInteraction, start nothing.
        /// </summary>
        public virtual void SetCurrentAction(CatAction action)
        {
            if (action != _currentAction)
            {
                if (_currentRunningCoroutine != null)
                {
                    Behaviour.StopCoroutine(_currentRunningCoroutine);
                }

                switch (CurrentAction)
                {
                    case CatAction.Sleep:
                        break;
                    // Leaving UpOnSurface plays the jump-down animation before the next action
                    // begins.
                    case CatAction.UpOnSurface:
                        Animator.SetMode(AnimationMode.Jumping_Down);
                        break;
                }

                CurrentAction = action;

                switch (CurrentAction)
                {
                    // StartCoroutine runs the coroutine up to its first yield before returning, so
                    // Wander still sees _hasDoneInitialAction as false on the first action.
                    case CatAction.Disabled:
                        _currentRunningCoroutine = Behaviour.StartCoroutine(RunDisable());
                        break;
                    case CatAction.MoveToPoint:
                        _currentRunningCoroutine = Behaviour.StartCoroutine(Wander());
                        break;
                    case CatAction.InteractWithCustomer:
                        _currentRunningCoroutine = Behaviour.StartCoroutine(RunInteractWithCustomer());
                        break;
                    case CatAction.SleepOnFurniture:
                        _currentRunningCoroutine = Behaviour.StartCoroutine(RunSleepOnFurniture());
                        break;
                    case CatAction.ScratchPost:
                        _currentRunningCoroutine = Behaviour.StartCoroutine(RunScratchPost());
                        break;
                    case CatAction.ActPlayful:
                        _currentRunningCoroutine = Behaviour.StartCoroutine(RunActPlayful());
                        break;
                    case CatAction.ActGoofy:
                        _currentRunningCoroutine = Behaviour.StartCoroutine(RunActGoofy());
                        break;
                    case CatAction.Wait:
                        _currentRunningCoroutine = Behaviour.StartCoroutine(RunWait());
                        break;
                    case CatAction.InteractWithFurniture:
                        _currentRunningCoroutine = Behaviour.StartCoroutine(RunInteractWithFurniture());
                        break;
                }

                if (!_hasDoneInitialAction)
                {
                    _hasDoneInitialAction = true;
                }
            }
        }

        /// <summary>
        /// Stores a random world point as TargetPoint and reports success unconditionally.
        /// </summary>
        protected bool FindRandomValidPoint()
        {
            Vector2 point = _navigationManager.FindRandomPointInWorldArea();

            TargetPoint = point;

            return true;
        }

        protected bool WantsToScratchPost()
        {
            return Random.value < P_SCRATCH;
        }

        /// <summary>
        /// Only the first entry in Traits is checked, so Playful anywhere else in the list does not
        /// count.
        /// </summary>
        protected bool ShouldActPlayful()
        {
            if ((_catInstance.Data as CatItemData).Traits[0] != CatTrait.Playful)
            {
                return false;
            }

            return (Random.value <= P_ACT_PLAYFUL);
        }

        protected bool ShouldActGoofy()
        {
            if (_isTired || (_catInstance.Data as CatItemData).Traits[0] != CatTrait.Goofy)
            {
                return false;
            }

            return (Random.value <= P_ACT_GOOFY);
        }

        /// <summary>
        /// Rolls first and scans furniture only when the roll passes. It succeeds when any Sleeping
        /// or CatSleep_Backing point under the furniture root is unoccupied.
        /// </summary>
        protected bool WantsToSleepOnFurniture()
        {
            if (Random.value > P_SLEEP)
            {
                return false;
            }
            FurnitureInteraction[] points = _furnitureRoot.GetComponentsInChildren<FurnitureInteraction>();
            foreach (FurnitureInteraction point in points)
            {
                if (point.InteractionType == FurnitureInteractionType.Sleeping || point.InteractionType == FurnitureInteractionType.CatSleep_Backing)
                {
                    if (!point.Occupied)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Does not check that interactive furniture exists. RunInteractWithFurniture handles the
        /// case where none is free.
        /// </summary>
        protected bool WantsToInteractWithInteractiveFurniture()
        {
            return (Random.value <= P_INTERACTIVE_FURNITURE);
        }

        /// <summary>
        /// Blocks movement only during a CatInteractionInstance, and then only while the cat is
        /// attached to a customer bone or the interaction is due to suspend or conclude.
        /// </summary>
        private bool IsMovementBlockedByInteraction()
        {
            CatInteractionInstance catInteraction = InteractionInstance as CatInteractionInstance;
            if (catInteraction != null)
            {
                if ((Behaviour as CatBehaviour).IsAttachedToCustomerBone || catInteraction.InteractionShouldSuspend || catInteraction.InteractionShouldConclude)
                {
                    return true;
                }
            }

            return false;
        }

        public void BeginWalkToPoint(Vector2 targetPoint)
        {
            BeginWalkToPoint(targetPoint, false);
        }

        /// <summary>
        /// The shorter overloads default forceMove and nextBest to false. Movement speed is fixed
        /// at 1.
        /// </summary>
        public void BeginWalkToPoint(Vector2 targetPoint, bool forceMove)
        {
            BeginWalkToPoint(targetPoint, forceMove, false);
        }

        public void BeginWalkToPoint(Vector2 targetPoint, bool forceMove, bool nextBest)
        {
            if (IsMovementBlockedByInteraction())
            {
                return;
            }

            TargetPoint = targetPoint;
            (Behaviour as CatBehaviour).BeginMoveToPoint(targetPoint, MovementType.Walk, forceMove, 1, nextBest);
            Animator.SetMode(AnimationMode.Walking);
        }

        public void BeginRunToPoint(Vector2 targetPoint)
        {
            BeginRunToPoint(targetPoint, false);
        }

        public void BeginRunToPoint(Vector2 targetPoint, bool forceMove)
        {
            BeginRunToPoint(targetPoint, forceMove, false);
        }

        public void BeginRunToPoint(Vector2 targetPoint, bool forceMove, bool nextBest)
        {
            if (IsMovementBlockedByInteraction())
            {
                return;
            }

            TargetPoint = targetPoint;
            (Behaviour as CatBehaviour).BeginMoveToPoint(targetPoint, MovementType.Run, forceMove, 1, nextBest);
            Animator.SetMode(AnimationMode.Running);
        }

        /// <summary>
        /// Moves to the nearest free navigation space and picks the walking or running animation
        /// from the movement type.
        /// </summary>
        public void BeginMoveToClosestFreePoint(MovementType movementType, float movementSpeed)
        {
            if (IsMovementBlockedByInteraction())
            {
                return;
            }

            (Behaviour as CatBehaviour).MoveToClosestFreeSpace(movementType, movementSpeed);
            Animator.SetMode((movementType == MovementType.Walk ? AnimationMode.Walking : AnimationMode.Running));
        }

        /// <summary>
        /// Snaps the cat onto the customer's position and withdraws it from the Brush minigame
        /// while it is with the customer. The loop polls every frame until the interaction
        /// concludes or is suspended.
        /// </summary>
        private IEnumerator RunInteractWithCustomer()
        {
            CustomerInstance customer = InteractionInstance.GetCustomerInstance();
            Behaviour.transform.position = new Vector2(customer.PositionX, customer.PositionY);
            _minigameManager.DeregisterForMinigame(MinigameType.Brush, _catInstance);
            while (!InteractionInstance.InteractionHasConcluded && !InteractionInstance.InteractionIsSuspended)
            {
                yield return 0;
            }

            // Only a concluded interaction clears InteractionInstance, re-registers for Brush and
            // pushes the cat off an occupied spot. A suspended one keeps the instance, so the next
            // DetermineNextAction picks InteractWithCustomer again.
            if (InteractionInstance.InteractionHasConcluded)
            {
                InteractionInstance = null;
                _minigameManager.RegisterForMinigame(MinigameType.Brush, _catInstance);

                if (!_navigationManager.IsPointFree(Behaviour.transform.position))
                {
                    (Behaviour as CatBehaviour).MoveToClosestFreeSpace();
                }
            }

            _currentAction = CatAction.Unsure;
        }


        /// <summary>
        /// Holds the dragging animation for as long as the player drags the cat, then returns to
        /// Unsure.
        /// </summary>
        protected IEnumerator RunDisable()
        {
            Animator.SetMode(AnimationMode.Dragging);

            while (_catBehaviour.IsDragging)
            {
                yield return null;
            }

            _currentAction = CatAction.Unsure;
        }

        /// <summary>
        /// Minigames stay disabled for the whole approach. A customer counts as available if it has
        /// desired traits, has not paired, has a behaviour and is not selected. Those wanting
        /// Playful are preferred, and the rest are the fallback.
        /// </summary>
        protected IEnumerator RunActPlayful()
        {
            SetMinigamesEnabled(false);

            List<CustomerInstance> availableCustomers = _worldManager.GetAllCustomersInWorld().Where((i) => i.DesiredTraits != null && !i.HasPaired && i.Behaviour != null && !i.Behaviour.IsSelected)?.ToList();
            
            if (availableCustomers.Count > 0)
            {
                List<CustomerInstance> playfulCustomers = availableCustomers.Where((i) => i.DesiredTraits.Contains(CatTrait.Playful))?.ToList();
                CustomerInstance chosenCustomer = null;
                if (playfulCustomers.Count > 0)
                {
                    chosenCustomer = playfulCustomers.RandomItem();
                }

                if (chosenCustomer == null)
                {
                    chosenCustomer = availableCustomers.RandomItem();
                }

                CustomerAI customerAI = chosenCustomer.Behaviour.AI as CustomerAI;

                Vector2 customerLocation = chosenCustomer.Behaviour.transform.position;

                // Two candidate stand points, 0.65 units to either side of the customer.
                // GetNearestPointInList keeps the one closer to the cat.
                List<Vector2> viableLocations = new List<Vector2>
                {
                    customerLocation + new Vector2(0.65f, 0f),
                    customerLocation + new Vector2(-0.65f, 0f),
                };

                Vector2 targetLocation = GetNearestPointInList(Behaviour.transform.position, viableLocations);

                // The run target is clamped into the world bounds, and the move is forced only
                // when the cat is already out of bounds.
                Vector2 pointInBounds = _worldBounds.GetClosestInBoundsPoint(targetLocation);

                BeginRunToPoint(pointInBounds, forceMove: !_worldBounds.IsPointInBounds(Behaviour.transform.position));

                // FullInterrupt sets the action to Unsure, which stops this coroutine through its
                // handle, so the approach does not resume once the customer pairs or is already
                // responding.
                while (!Behaviour.HasReachedTarget)
                {
                    //Break if our customer has paired
                    if (chosenCustomer.HasPaired || customerAI.RespondingToPlayfulCat)
                    {
                        FullInterrupt();
                    }

                    yield return null;
                }

                // The customer may have moved during the run, so the stand point is recomputed and
                // the cat walks the last stretch with a forced move, without clamping it into
                // bounds.
                customerLocation = chosenCustomer.Behaviour.transform.position;

                viableLocations = new List<Vector2>
                {
                    customerLocation + new Vector2(0.65f, 0f),
                    customerLocation + new Vector2(-0.65f, 0f),
                };

                targetLocation = GetNearestPointInList(Behaviour.transform.position, viableLocations);

                BeginWalkToPoint(targetLocation, true);

                while (!Behaviour.HasReachedTarget)
                {
                    //Break if our customer has paired
                    if (chosenCustomer.HasPaired || customerAI.RespondingToPlayfulCat)
                    {
                        FullInterrupt();
                    }
                    yield return null;
                }

                // SetFaceRight gets true when the customer's x is less than the cat's, and the
                // customer is told the opposite value.
                bool catShouldFaceRight = customerLocation.x < Behaviour.transform.position.x;

                Animator.SetFaceRight(catShouldFaceRight);

                (chosenCustomer.Behaviour.AI as CustomerAI).CatActingPlayfulToThisCustomer(!catShouldFaceRight);

                yield return new WaitForSeconds((Animator as CatAnimator).PlayAnimationAndGetDuration("Pers_Playful"));
            }

            SetMinigamesEnabled(true);
            SetCurrentAction(CatAction.Unsure);
        }

        /// <summary>
        /// Runs up to three hops with the Pers_Goofy animation. Each hop starts moving 0.3 seconds
        /// into the animation and then waits out the rest of it. Hops whose target lies outside the
        /// world bounds are skipped without waiting.
        /// </summary>
        protected IEnumerator RunActGoofy()
        {
            _isTired = true;
            int goofyLoops = 3;
            float deltaX = 0.8f;
            float waitForMoveSeconds = 0.3f;

            for (int i = 0; i < goofyLoops; i++)
            {
                // The sign flips relative to the previous value, not to 0.8: a cat facing right on
                // all three loops gets -0.8, then +0.8, then -0.8.
                deltaX = (Animator as CatAnimator).GetIsFacingRight() ? -deltaX : deltaX;
                Vector2 targetPoint = (Vector2)Behaviour.transform.position + new Vector2(deltaX, 0);
                if (_worldBounds.IsPointInBounds(targetPoint))
                {
                    float animationTime = (Animator as CatAnimator).PlayAnimationAndGetDuration("Pers_Goofy");
                    yield return new WaitForSeconds(waitForMoveSeconds);
                    (Behaviour as CatBehaviour).BeginMoveToPoint(targetPoint, MovementType.Run, true, 1);
                    yield return new WaitForSeconds(animationTime - waitForMoveSeconds);
                }
            }

            SetCurrentAction(CatAction.Unsure);
        }

        /// <summary>
        /// On a cat's very first action it waits a random 0.5–2 seconds, which staggers cats that
        /// start together. It marks the cat tired, so a Wait follows, and runs with probability
        /// P_RUN, otherwise walks.
        /// </summary>
        protected IEnumerator Wander()
        {
            if (!_hasDoneInitialAction)
            {
                float randomWaitTime = Random.Range(0.5f, 2.0f);
                yield return new WaitForSeconds(randomWaitTime);
            }

            _isTired = true;

            bool shouldRun = Random.value < P_RUN;

            if (shouldRun)
            {
                BeginRunToPoint(TargetPoint);
            }
            else
            {
                BeginWalkToPoint(TargetPoint);
            }

            while (!Behaviour.HasReachedTarget)
            {
                yield return null;
            }

            _currentAction = CatAction.Unsure;
        }

        /// <summary>
        /// Sleeps for 30 seconds with probability P_SLEEP, otherwise sits for 8. Clearing _isTired
        /// at the start lets the next decision consider active actions again.
        /// </summary>
        protected IEnumerator RunWait()
        {
            bool goToSleep = Random.value <= P_SLEEP;

            float restTime;
            AnimationMode animationMode;
            if (goToSleep)
            {
                restTime = SLEEP_FOR_SECONDS;
                animationMode = AnimationMode.Sleeping;
            }
            else
            {
                restTime = SIT_IDLE_SECONDS;
                animationMode = AnimationMode.Sitting_Floor;
            }

            _isTired = false;
            Animator.SetMode(animationMode);
            yield return new WaitForSeconds(restTime);

            _currentAction = CatAction.Unsure;
        }

        /// <summary>
        /// Walks to the nearest unoccupied scratch point and plays the scratch animation for 8–16
        /// seconds. Without a free point it goes straight back to Unsure. The point is not marked
        /// occupied here.
        /// </summary>
        protected IEnumerator RunScratchPost()
        {
            List<FurnitureInteraction> interactions = _furnitureManager.UnoccupiedFurnitureInteractionPoints(FurnitureInteractionType.CatScratch).ToList();

            if (interactions.Any())
            {
                _interactNode = FindNearestInteractionPoint(interactions.ToArray());

                Vector2 nodeLocation = _interactNode.transform.position;

                BeginWalkToPoint(nodeLocation, true);

                while (!Behaviour.HasReachedTarget)
                {
                    yield return 0;
                }

                Animator.SetAnimation("Int_Scratch_Pole");

                yield return new WaitForSeconds(Random.Range(FURNITURE_INTERACT_MIN_SECONDS, FURNITURE_INTERACT_MAX_SECONDS));
            }

            SetCurrentAction(CatAction.Unsure);
        }

        /// <summary>
        /// Called every frame while the cat walks to furniture. If the target has been cleared,
        /// switching to Unsure stops the calling coroutine.
        /// </summary>
        private void CheckTargetFurnitureInteractionIsValid()
        {
            if (TargetFurnitureInteraction == null)
            {
                SetCurrentAction(CatAction.Unsure);
            }
        }

        private static List<FurnitureInteractionType> _catSleepInteractionTypes = new List<FurnitureInteractionType> { FurnitureInteractionType.Sleeping, FurnitureInteractionType.CatSleep_Backing };
        /// <summary>
        /// Picks a random free sleep point and marks it occupied at once so other cats skip it.
        /// After walking there, the cat sleeps for Random.Range(20, 40) seconds, which with int
        /// arguments means a whole number from 20 to 39.
        /// </summary>
        protected IEnumerator RunSleepOnFurniture()
        {
            SetMinigamesEnabled(false);

            List<FurnitureInteraction> unoccupiedFurnitureInteractions = _furnitureManager.UnoccupiedFurnitureInteractionPoints(_catSleepInteractionTypes);

            TargetFurnitureInteraction = unoccupiedFurnitureInteractions.RandomItem();
            TargetFurnitureInteraction.Occupied = true;

            bool shouldForceMove = false;
            switch (TargetFurnitureInteraction.InteractionType)
            {
                // A backing point is approached from 0.8 units below. Sorting-order updates are
                // then frozen and tied to the furniture before the forced final step onto the
                // point.
                case FurnitureInteractionType.CatSleep_Backing:

                    BeginWalkToPoint((Vector2)TargetFurnitureInteraction.transform.position + SleepBackingOffsetVector);

                    while (!Behaviour.HasReachedTarget)
                    {
                        yield return null;
                    }

                    shouldForceMove = true;
                    (Animator as CatAnimator).ShouldUpdateRendererSortingOrder = false;
                    (Animator as CatAnimator).ReferenceBehaviour = TargetFurnitureInteraction.FurnitureBehaviour;
                    break;

            }

            // nextBest is passed as true, and the force flag is set only for backing points.
            BeginWalkToPoint(TargetFurnitureInteraction.transform.position, shouldForceMove, true);

            while (!Behaviour.HasReachedTarget)
            {
                CheckTargetFurnitureInteractionIsValid();
                yield return 0;
            }
           
            Animator.SetMode(AnimationMode.Sleeping);

            SetAnimatorReference(TargetFurnitureInteraction);

            yield return new WaitForSeconds(Random.Range(20, 40));

            // The target can be null if it was cleared during the sleep. Otherwise a backing point
            // is left by a forced walk back to the spot below it.
            if (TargetFurnitureInteraction != null)
            {
                switch (TargetFurnitureInteraction.InteractionType)
                {
                    case FurnitureInteractionType.CatSleep_Backing:

                        BeginWalkToPoint((Vector2)TargetFurnitureInteraction.transform.position + SleepBackingOffsetVector, true);

                        while (!Behaviour.HasReachedTarget)
                        {
                            yield return null;
                        }
                        break;

                }
            }

            // Restores sorting, frees the point and re-enables minigames. The cat then wanders
            // straight away without a new DetermineNextAction roll.
            StopInteractingWithFurniture();

            FindRandomValidPoint();
            SetCurrentAction(CatAction.MoveToPoint);
            yield break;
        }

        /// <summary>
        /// Claims a random free CatInteract point and drives the furniture's own interaction
        /// animator while the cat sits there. If none is free, it only picks a wander point.
        /// </summary>
        protected IEnumerator RunInteractWithFurniture()
        {
            List<FurnitureInteraction> interactableFurnitures = _furnitureManager.UnoccupiedFurnitureInteractionPoints(FurnitureInteractionType.CatInteract);
            if (interactableFurnitures.Any())
            {
                TargetFurnitureInteraction = interactableFurnitures.RandomItem();

                Debug.LogFormat("Target Furniture Interaction: {0}", TargetFurnitureInteraction);
                Debug.LogFormat("Furniture Behaviour: {0}", TargetFurnitureInteraction.FurnitureBehaviour);

                InteractiveFurnitureAnimatorBase furnitureAnimator = TargetFurnitureInteraction.FurnitureBehaviour.GetComponent<InteractiveFurnitureBehaviour>().InteractiveFurnitureAnimator;

                TargetFurnitureInteraction.Occupied = true;

                bool shouldForceMove = false;
                
                BeginWalkToPoint(TargetFurnitureInteraction.transform.position, shouldForceMove, true);

                while (!Behaviour.HasReachedTarget)
                {
                    CheckTargetFurnitureInteractionIsValid();
                    yield return 0;
                }

                furnitureAnimator.StartCatInteraction(_catInstance);
                float interactForSeconds = Random.Range(FURNITURE_INTERACT_MIN_SECONDS, FURNITURE_INTERACT_MAX_SECONDS);
                float timer = 0f;
                // The loop runs until the random duration elapses, the target is cleared, or the
                // cat's position (z included) differs from the point at all, since the distance
                // must be within float.Epsilon.
                while (timer < interactForSeconds && TargetFurnitureInteraction != null && (TargetFurnitureInteraction.transform.position - Behaviour.transform.position).magnitude <= float.Epsilon)
                {
                    timer += Time.deltaTime;
                    yield return null;
                }

                // StopCatInteraction runs even when the loop ended early, so the furniture
                // animation never outlives the cat's stay.
                furnitureAnimator.StopCatInteraction();
                StopInteractingWithFurniture();

                yield return 0;
            }

            FindRandomValidPoint();

            SetCurrentAction(CatAction.MoveToPoint);
        }

        /// <summary>
        /// Layers the cat's renderers relative to the furniture found under the interaction point's
        /// parent. With furniture order 10, the left ear gets 10, the base 12 and the head 14.
        /// Automatic sorting updates stay off until StopInteractingWithFurniture.
        /// </summary>
        private void SetAnimatorReference(FurnitureInteraction furnitureInteraction)
        {
            FurnitureAnimator furnitureAnimator = furnitureInteraction.transform.parent.GetComponentInChildren<FurnitureAnimator>();
            int furnitureSortingOrder = furnitureAnimator.Renderer.sortingOrder;
            CatAnimator catAnimator = Animator as CatAnimator;

            catAnimator.ShouldUpdateRendererSortingOrder = false;
            catAnimator.LEarRenderer.sortingOrder = furnitureSortingOrder;
            catAnimator.BaseRenderer.sortingOrder = furnitureSortingOrder + 2;
            catAnimator.HeadRenderer.sortingOrder = furnitureSortingOrder + 4;
        }

        /// <summary>
        /// Faces the cat right when the scratch node's local x is positive, plays the node's
        /// animation mode, then clears the node.
        /// </summary>
        private void StartNodeInteraction()
        {
            bool isFacingRight;
            if (_interactNode.transform.localPosition.x > 0.0f)
            {
                isFacingRight = true;
            }
            else
            {
                isFacingRight = false;
            }

            AnimationMode catAnimationMode = _interactNode.GetCatAnimationFromInteractionType(_interactNode.InteractionType);
            Animator.SetMode(catAnimationMode);
            Animator.SetFaceRight(isFacingRight);
            _interactNode = null;

        }

        /// <summary>
        /// Shared cleanup used after furniture actions and before minigame or mini-interaction
        /// waits. It resets sorting layer and orders, drops the reference behaviour, frees and
        /// forgets any target point, and registers for all minigames.
        /// </summary>
        private void StopInteractingWithFurniture()
        {
            Animator.SetSortingLayer("Default");
            (Animator as CatAnimator).ShouldUpdateRendererSortingOrder = true;
            (Animator as CatAnimator).ResetRendererSortingOrders();
            (Animator as CatAnimator).ReferenceBehaviour = null;
            if (TargetFurnitureInteraction != null)
            {
                TargetFurnitureInteraction.Occupied = false;
                TargetFurnitureInteraction = null;
            }
            SetMinigamesEnabled(true);
        }

        /// <summary>
        /// If the behaviour is missing, it clears the manager's waiting flag and returns. Otherwise
        /// it sets the flag, abandons furniture and mini interactions, then branches on type.
        /// CleanPawPrints only spawns an initiator and leaves the current action running.
        /// </summary>
        public void StartWaitingForMinigame(MinigameType minigameType)
        {
            if (Behaviour == null)
            {
                Debug.Log("StartWaitingForMinigame Error: Behaviour is null");
                _minigameManager.SetMinigameWaitingToStart(false);

                return;
            }

            _minigameManager.SetMinigameWaitingToStart(true);
            StopInteractingWithFurniture();

            EndMiniInteraction();

            Debug.Log("Cat start waiting for minigame");

            switch (minigameType)
            {
                case MinigameType.CleanPawPrints:
                    {
                        _minigameInitiatorManager.CreateMinigameInitiator(_catInstance);
                        break;
                    }
                case MinigameType.Brush:
                case MinigameType.GiveCatTreat:
                {
                        // Brush and GiveCatTreat stop movement and switch to WaitForMinigame,
                        // which has no coroutine, so Tick stays idle while the wait runs on its
                        // own handle.
                        MoveInterrupt();
                        SetCurrentAction(CatAction.WaitForMinigame);

                        _minigameCoroutine = Behaviour.StartCoroutine(RunWaitForMinigame(minigameType));
                        break;
                    }
            }
        }

        /// <summary>
        /// Picks CleanPawPrints or Brush at random, but only CleanPawPrints while the cat is with a
        /// customer.
        /// </summary>
        public void StartWaitingForMinigame()
        {
            List<MinigameType> minigamesToSelectFrom = new List<MinigameType> { MinigameType.CleanPawPrints, MinigameType.Brush };
            if (InteractionInstance != null)
            {
                minigamesToSelectFrom = new List<MinigameType> { MinigameType.CleanPawPrints };
            }
            StartWaitingForMinigame(minigamesToSelectFrom.RandomItem());
        }

        /// <summary>
        /// Shows the alert bubble and a sad pose, and guides the player towards the cat. The wait
        /// ends after 25 seconds on the TimeManager clock, or earlier when a customer interaction
        /// starts, the cat is dragged or a tap clears _canRunMinigame.
        /// </summary>
        private IEnumerator RunWaitForMinigame(MinigameType minigameType)
        {
            _pendingMinigame = minigameType;
            
            DisplayThoughtBubble();
            Animator.SetMode(AnimationMode.Sad);

            _thoughtBubbleManager.SetThoughtBubbleAlert(BehaviourThoughtBubble);

            _hintManager.SoftGuidance.SetTargetToGuideTowards(_catInstance.Behaviour.transform);

            DateTime startWaitingTime = _timeManager.GetTime();

            TimeSpan duration = TimeSpan.FromSeconds(MAX_SECS_TO_WAIT_FOR_MINIGAME);
            // Remaining time is deadline minus now: with a start at T, the deadline is T+25s, and
            // the loop ends once that difference is no longer positive.
            TimeSpan timeRemaining = startWaitingTime + duration - _timeManager.GetTime();

            _canRunMinigame = true;

            while (timeRemaining.TotalSeconds > 0 && InteractionInstance == null && !(Behaviour as CatBehaviour).IsDragging && _canRunMinigame)
            {
                timeRemaining = (startWaitingTime + duration) - _timeManager.GetTime();
                yield return null;
            }

            // Cleanup runs on every exit path, so the guidance target, the manager's waiting flag
            // and the bubble are all cleared before returning to Unsure.
            _hintManager.SoftGuidance.RemoveTargetToGuideTowards(_catInstance.Behaviour.transform);

            _minigameManager.SetMinigameWaitingToStart(false);

            _canRunMinigame = false;
            _minigameCoroutine = null;

            HideThoughtBubble();
            SetCurrentAction(CatAction.Unsure);
            yield return 0;
        }

        /// <summary>
        /// Ignored while a minigame is waiting to start. PostScratch reuses the ScratchPost action.
        /// Other types start the timed wait on their own handle first, so the following action
        /// change to WaitForMiniInteraction does not stop it.
        /// </summary>
        public void StartWaitingForMiniInteraction(MiniInteraction miniInteractionType)
        {
            if (_minigameManager.IsMinigameWaitingToStart)
            {
                return;
            }

            StopInteractingWithFurniture();

            _isWaitingForMiniInteraction = true;
            _currentMiniInteraction = miniInteractionType;

            // FullInterrupt leaves the action at Unsure, so the action is set right after it,
            // before the next Tick can choose something else.
            FullInterrupt();


            if (miniInteractionType == MiniInteraction.PostScratch)
            {
                SetCurrentAction(CatAction.ScratchPost);
            }
            else
            {
                _miniInteractionCoroutine = Behaviour.StartCoroutine(RunWaitForMiniInteraction());
                SetCurrentAction(CatAction.WaitForMiniInteraction);
            }
        }

        /// <summary>
        /// Shows a sad pose with a hovering token worth 1 above the cat. The wait lasts up to 10
        /// seconds and ends early on a customer interaction, dragging, or a tap that clears
        /// _isWaitingForMiniInteraction.
        /// </summary>
        private IEnumerator RunWaitForMiniInteraction()
        {
            Animator.SetMode(AnimationMode.Sad);

            CreateHoveringCollectible(Currency.Tokens, 1);

            DateTime startWaitingTime = _timeManager.GetTime();

            TimeSpan duration = TimeSpan.FromSeconds(10);
            TimeSpan timeRemaining = startWaitingTime + duration - _timeManager.GetTime();

            while (timeRemaining.TotalSeconds > 0 && InteractionInstance == null && !(Behaviour as CatBehaviour).IsDragging && _isWaitingForMiniInteraction)
            {
                timeRemaining = (startWaitingTime + duration) - _timeManager.GetTime();
                yield return null;
            }

            EndMiniInteraction();
        }

        /// <summary>
        /// Runs on the main action handle after a tap. It collects the hovering token and then
        /// plays a success pose. Stretch lasts the animation's length, knead 2 seconds, and post
        /// scratch 3 seconds of scratching plus 0.5 seconds idle.
        /// </summary>
        private IEnumerator RunCompleteMiniInteraction()
        {
            _catBehaviour.Meow();

            // Clearing the flag first makes the pending wait loop exit, and its EndMiniInteraction
            // then finds nothing left to reset.
            _isWaitingForMiniInteraction = false;

            _hoveringCollectible.Collect(_hoveringCollectible.Behaviour as CollectibleBehaviour);
            _hoveringCollectible = null;

            float successDuration = 0;

            switch (_currentMiniInteraction)
            {
                case MiniInteraction.CatStretch:
                    {
                        successDuration = (Animator as CatAnimator).PlayAnimationAndGetDuration("Stretch");
                        break;
                    }
                case MiniInteraction.CatKnead:
                    {
                        (Animator as CatAnimator).SetAnimation("Sit_Knead");
                        successDuration = 2;
                        break;
                    }
                case MiniInteraction.PostScratch:
                    {
                        (Animator as CatAnimator).SetAnimation("INT_Scratch_Pole");
                        yield return new WaitForSeconds(3);

                        (Animator as CatAnimator).SetAnimation("Idle");
                        successDuration = 0.5f;
                        break;
                    }
            }

            yield return new WaitForSeconds(successDuration);

            SetCurrentAction(CatAction.Unsure);
        }

        /// <summary>
        /// Safe to call repeatedly. It stops the wait coroutine and destroys any unclaimed token.
        /// It resets guidance and the action only if a mini interaction was still pending.
        /// </summary>
        private void EndMiniInteraction()
        {
            if (_miniInteractionCoroutine != null)
            {
                Behaviour.StopCoroutine(_miniInteractionCoroutine);
            }

            if (_hoveringCollectible != null)
            {
                if (_hoveringCollectible.Behaviour != null)
                {
                    Object.Destroy(_hoveringCollectible.Behaviour.gameObject);
                }

                _hoveringCollectible = null;
            }

            if (_isWaitingForMiniInteraction)
            {
                _isWaitingForMiniInteraction = false;
                _hintManager.SoftGuidance.RemoveTargetToGuideTowards(_catInstance.Behaviour.transform);
                SetCurrentAction(CatAction.Unsure);
            }
        }

        /// <summary>
        /// Spawns a ghost collectible 1.2 units above the cat that follows the head bone and routes
        /// its taps back to this AI.
        /// </summary>
        private void CreateHoveringCollectible(Currency collectibleCurrency, int value)
        {
            Vector2 positionOffset = new Vector2(0f, 1.2f);
            _hoveringCollectible =
                _collectibleManager.CreateGhostCollectible(collectibleCurrency, value, (Vector2)Behaviour.transform.position + positionOffset,
                    false).AI as CollectibleAI;

            (_hoveringCollectible.Behaviour as GhostCollectibleBehaviour).TapDelegate = this;
            (_hoveringCollectible.Behaviour as GhostCollectibleBehaviour).SetTargetBone(Behaviour.transform, Animator as CatAnimator, _catHeadName);
        }

        /// <summary>
        /// Linear scan that keeps the first point at the smallest distance. The array must not be
        /// empty, because points[0] seeds the search.
        /// </summary>
        public FurnitureInteraction FindNearestInteractionPoint(FurnitureInteraction[] points)
        {
            Vector2 ourLocation = Behaviour.transform.position;

            float nearestDistance = Vector2.Distance(points[0].gameObject.transform.position, ourLocation);
            FurnitureInteraction nearestSleepingInteraction = points[0];

            foreach (FurnitureInteraction point in points)
            {
                float distanceToPoint = Vector2.Distance(point.gameObject.transform.position, ourLocation);

                if (distanceToPoint < nearestDistance)
                {
                    nearestDistance = distanceToPoint;
                    nearestSleepingInteraction = point;
                }
            }

            return nearestSleepingInteraction;
        }

        /// <summary>
        /// Returns the closest point, and the earlier one wins ties because the comparison is
        /// strict. An empty list throws on potentialPoints[0].
        /// </summary>
        public Vector2 GetNearestPointInList(Vector2 currentPoint, List<Vector2> potentialPoints)
        {
            Vector2 nearestPoint = potentialPoints[0];

            foreach (Vector2 point in potentialPoints)
            {
                if ((currentPoint - point).magnitude < (currentPoint - nearestPoint).magnitude)
                {
                    nearestPoint = point;
                }
            }

            return nearestPoint;
        }

        /// <summary>
        /// Ends any mini interaction, detaches event handlers from the furniture and snapshot
        /// managers, and removes the animator and behaviour from startup.
        /// </summary>
        public override void Unsubscribe()
        {
            EndMiniInteraction();
            _furnitureManager.OnFurnitureModeSet -= HandleFurnitureModeSet;
            _furnitureManager.OnFurnitureModeSet -= Behaviour.SetRenderersActive;
            _furnitureManager.OnFurnitureModeSet -= BehaviourThoughtBubble.HandleFurnitureModeSet;
            _snapshotModeManager.OnSnapshotModeEntered -= Behaviour.HandleSnapshotModeEntered;
            _snapshotModeManager.OnSnapshotModeExited -= Behaviour.HandleSnapshotModeExited;
            _startableManager.DeregisterForStartup(Animator as CatAnimator);
            _startableManager.DeregisterForStartup(Behaviour as CatBehaviour);
        }

        /// <summary>
        /// A tap accepts a waiting minigame, completes a pending mini interaction, or otherwise
        /// shows the cat's name for 4 seconds. Accepting clears _canRunMinigame, which ends the
        /// wait loop, and no minigame is created while furniture mode is active.
        /// </summary>
        public void HandleBehaviourTap()
        {
            if (_canRunMinigame)
            {
                HideThoughtBubble();
                _hintManager.SoftGuidance.RemoveTargetToGuideTowards(_catInstance.Behaviour.transform);
                _canRunMinigame = false;
                if (!_furnitureManager.IsFurnitureModeActive())
                {
                    _minigameManager.CreateMinigame(_catInstance, _pendingMinigame);
                }
            }
            else if (_isWaitingForMiniInteraction)
            {
                HandleCollectibleChildTapped();
            }
            else
            {
                (Behaviour as CatBehaviour).CatNameRenderer.PeekAtWidget(4f);
            }
        }

        /// <summary>
        /// Completes the mini interaction only while its token still exists. For PostScratch no
        /// token is created, so the tap just clears the waiting flag.
        /// </summary>
        public override void HandleCollectibleChildTapped()
        {
            if (_isWaitingForMiniInteraction)
            {
                if (_hoveringCollectible != null)
                {
                    (_hoveringCollectible.Behaviour as GhostCollectibleBehaviour).StopFollowing();
                    _currentRunningCoroutine = Behaviour.StartCoroutine(RunCompleteMiniInteraction());
                }
                else
                {
                    _isWaitingForMiniInteraction = false;
                }
            }
        }

        /// <summary>
        /// Re-anchors the bubble to the head bone before the base class shows it.
        /// </summary>
        public override void DisplayThoughtBubble()
        {
            BehaviourThoughtBubble.SetTargetBone(Behaviour.transform,
                Animator as CatAnimator, _catHeadName);

            base.DisplayThoughtBubble();
        }

        /// <summary>
        /// Enabling registers the cat for Brush, CleanPawPrints and GiveCatTreat. Disabling removes
        /// it from every minigame.
        /// </summary>
        public override void SetMinigamesEnabled(bool enabled)
        {
            if (enabled)
            {
                _minigameManager.RegisterForMinigame(MinigameType.Brush, _catInstance);
                _minigameManager.RegisterForMinigame(MinigameType.CleanPawPrints, _catInstance);
                _minigameManager.RegisterForMinigame(MinigameType.GiveCatTreat, _catInstance);
            }
            else
            {
                _minigameManager.DeregisterForAllMinigames(_catInstance);
            }
        }

        public void HandleFurnitureModeSet(bool furnitureModeActive)
        {
            Behaviour.HandleFurnitureModeSet(furnitureModeActive);
        }

        /// <summary>
        /// Zenject factory type used to create CatAI instances with their dependencies injected.
        /// </summary>
        public class Factory : Zenject.Factory<CatAI>
        {
        }
    }
}
