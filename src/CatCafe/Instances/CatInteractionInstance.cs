/*
 * Runs one timed session in which a customer and a cat play paired animations, as a coroutine on
 * the customer's behaviour. RunInteraction sets up rewards, attaches the cat to a bone on the
 * customer's skeleton and plays an opening pair. It then loops every frame: whenever the current
 * pair's finish time passes, it may move the pair, then asks the handler for the current
 * CatInteractionState to fill _animationDict, picks a customer and cat animation from it,
 * repositions the cat and plays both. The session ends once start time plus session length plus
 * suspended time is reached, or stops early on a suspend request; CleanupInteraction then plays a
 * closing pair and restores sorting and bone attachment. DateTime and TimeSpan fields are saved
 * through numeric proxy fields in the serialization callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CatCafe.Managers;
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Behaviours;
using CatCafe.Animators;
using CatCafe.AI;
using Spine;
using System.Linq;
using Runaway.Extensions;
using Spine.Unity;

namespace CatCafe.Instances
{
  /// <summary>
  /// Runtime references are held in fields marked NonSerialized and are filled again through
  /// SetManagersAndObjects, so a loaded instance needs that call before RunInteraction uses them.
  /// </summary>
  [Serializable]
  public class CatInteractionInstance : InteractionInstance
  {
    /// <summary>
    /// Copied from the cat's ItemID in SetManagersAndObjects; unlike _catInstance, this string is
    /// kept when the instance is saved.
    /// </summary>
    public string CatID;
    /// <summary>
    /// Saved through AnimationPairStartTimeProxy as a DateTime.ToBinary value and rebuilt in
    /// OnAfterDeserialize.
    /// </summary>
    [NonSerialized]
    public DateTime AnimationPairStartTime;
    public long AnimationPairStartTimeProxy;
    /// <summary>
    /// The main loop starts a new pair only once game time passes this value, and
    /// CleanupInteraction waits for it. It has no proxy, so after a load it keeps its default until
    /// a pair is started.
    /// </summary>
    [NonSerialized]
    public DateTime AnimationPairFinishTime;
    /// <summary>
    /// Total planned length of the session. The end time is InteractionStartTime + SessionTime +
    /// InteractionSuspendDuration; for example, a start at 12:00 with 10 minutes of session and 2
    /// minutes suspended ends at 12:12.
    /// </summary>
    [NonSerialized]
    public TimeSpan SessionTime;
    /// <summary>
    /// SessionTime stored as total seconds for saving.
    /// </summary>
    public double SessionTimeProxy;
    /// <summary>
    /// Holds the customer animation of every pair started, plus "Moved" after each walk. The state
    /// handlers scan its tail through FindInAnimationHistory so that pick-ups, ticks and put-downs
    /// do not repeat too soon.
    /// </summary>
    public List<string> AnimationHistory;
    /// <summary>
    /// Set on the first pass of the loop so the opening trait-match pair plays once; it is a saved
    /// field, so a resumed session skips the opening pair.
    /// </summary>
    public bool HasDoneMatchAnimation;

    /// <summary>
    /// Each P_ value is a chance compared with UnityEngine.Random.value, which lies in 0 to 1. For
    /// example, P_MOVE 0.05 makes about one in twenty finished pairs in Default or Standing_Hold
    /// start a move.
    /// </summary>
    private const float P_MOVE = 0.05f;
    private const float P_STANDING_PICKUP = 0.5f;
    /// <summary>
    /// Serves both as the starting pick-up chance in RunInitialStateLogic and as the chance of the
    /// floor branch in RunDefaultStateLogic.
    /// </summary>
    private const float P_FLOOR_TRANSITION = 0.4f;
    private const float P_PUT_DOWN = 0.05f;
    private const float P_HOLD_TICK = 0.15f;
    private const float P_GET_UP = 0.05f;
    private const float P_FLOOR_TICK = 0.15f;
    /// <summary>
    /// Chance of keeping a customer animation that the interaction manager reports as already
    /// playing; otherwise ChooseNewAnimationPair draws again.
    /// </summary>
    private const float P_REPEAT_ANIMATION = 0.5f;
    private const float P_STOP_PATTING = 0.2f;
    private const float P_INTERACT_WITH_FURNITURE = 0.5f;
    private const float P_ACT_SNOBBY = 0.2f;

    [NonSerialized]
    public CatInstance _catInstance;
    [NonSerialized]
    private CatAnimator _catAnimator;
    [NonSerialized]
    private CatBehaviour _catBehaviour;
    [NonSerialized]
    private CatAI _catAI;
    private ItemSelectionScrollViewManager _scrollViewManager;
    private CustomerManager _customerManager;

    /// <summary>
    /// Current state of this pair. It is changed only through SetInteractionState, so the
    /// interaction manager's record stays in step with it.
    /// </summary>
    private CatInteractionState _interactionState;
    /// <summary>
    /// Not a constant: SetupPersonalitySpecifics replaces this 0.9 default with a value for the
    /// cat's first trait.
    /// </summary>
    float P_FALL_ASLEEP = 0.9f;
    /// <summary>
    /// Set to 5 when a sleep state is entered. Each later RunSleepStateLogic round decrements it,
    /// and the round that reaches zero switches back to the awake state after that round's sleep
    /// pair is chosen, so one sleep spans six sleep pairs.
    /// </summary>
    private int sleepLoopCount;
    /// <summary>
    /// Set by RepositionCat when the cat must walk into place; the main loop holds the next pair
    /// until it is cleared.
    /// </summary>
    private bool _waitForCatToReposition;
    /// <summary>
    /// The cat is always set to face the opposite way, and RepositionCat mirrors its x offsets by
    /// this value.
    /// </summary>
    private bool _customerFacesRight;
    /// <summary>
    /// Bone named "Cat_Bone" on the customer's skeleton, found in RunInteraction with
    /// FirstOrDefault, so it is null when the skeleton has no such bone.
    /// </summary>
    private Bone _attachingBone;

    /// <summary>
    /// Seconds the loop waits after starting a pair before changing the bone attachment.
    /// RepositionCat sets it to 0, or to 0.2 for the walk-in pick-up and pat cases.
    /// </summary>
    private float _attachmentDelay = 0.2f;

    /// <summary>
    /// Maps each candidate customer animation to the cat animations allowed with it.
    /// ChooseNewAnimationPair clears it each round and the state handler fills it.
    /// </summary>
    private Dictionary<string, string[]> _animationDict;

    /// <summary>
    /// Seat claimed by RunMoveLogic. It is marked Occupied while held and released when the
    /// customer drifts away from it, gets up from it, or the session cleans up in a chair state.
    /// </summary>
    private FurnitureInteraction _targetFurnitureInteraction;

    /// <summary>
    /// Both rewards are computed in RunInteraction from the interaction manager and passed to the
    /// customer AI.
    /// </summary>
    public int InteractionBaseReward;
    public int InteractionBonusReward;

    /// <summary>
    /// Leaves all runtime references unset; SetManagersAndObjects must run before RunInteraction.
    /// </summary>
    public CatInteractionInstance()
    {}
    
    /// <summary>
    /// Passes the shared managers and customer to the base class, then wires up the cat.
    /// </summary>
    public CatInteractionInstance(InteractionManager interactionManager, NavigationManager navigationManager, 
      TimeManager timeManager, FurnitureManager furnitureManager, DataManager dataManager, WorldBounds worldBounds, 
      CustomerInstance customer, ItemSelectionScrollViewManager scrollViewManager, CustomerManager customerManager, CatInstance cat) : 
      base(interactionManager, navigationManager, timeManager, furnitureManager, dataManager, worldBounds, customer)
    {
      SetManagersAndObjects(customer, cat, scrollViewManager, customerManager);
    }

    /// <summary>
    /// Chooses the session length: it takes the first CatSessionDB entry whose Level equals the
    /// customer's DesiredLevel and reads the time for the cat's rarity. A VIP customer gets that
    /// time only while NoParagraphsUnlocked is at most 1 and HasDoneFirstSession is false;
    /// otherwise the session lasts 120 minutes. It then links the cat's AI back to this instance
    /// and caches the cat's animator and behaviour.
    /// </summary>
    public void SetManagersAndObjects(CustomerInstance customerInstance, CatInstance catInstance, ItemSelectionScrollViewManager scrollViewManager, CustomerManager customerManager)
    {
      _scrollViewManager = scrollViewManager;
      _customerManager = customerManager;
      _catInstance = catInstance;
      CatID = catInstance.ItemID;
      // An existing history, such as one restored from a save, is kept; a new list is created only
      // when none exists.
      if(AnimationHistory == null)
      {
        AnimationHistory = new List<string>();
      }
      var test = _dataManager.CatSessionDB.Items.Where(i=>i.Level == customerInstance.DesiredLevel).FirstOrDefault();
      var catData = (CatItemData)catInstance.Data;
      if(!_customerInstance.IsVIPInstance)
      {
        SessionTime = test.GetSessionTimeForRarity(catData.Rarity);
      }
      else
      {
        VIPCustomerInstance vipCustomerInstance = _customerInstance as VIPCustomerInstance;
        if(vipCustomerInstance.NoParagraphsUnlocked <= 1 && !vipCustomerInstance.HasDoneFirstSession)
        {
          SessionTime = test.GetSessionTimeForRarity(catData.Rarity);
        }
        else
        {
          SessionTime = TimeSpan.FromMinutes(120);
        }
        
      }
      // The cast assumes the cat's AI is a CatAI. Setting its InteractionInstance lets the AI
      // reach this interaction.
      _catAI = (CatAI)(_catInstance.Behaviour.AI);
      _catAI.InteractionInstance = this;
      _catAnimator = (CatAnimator)_catAI.Animator;
      _catBehaviour = (CatBehaviour)_catAI.Behaviour; 

      SetupPersonalitySpecifics();
    }

    /// <summary>
    /// Only the first trait counts. Its case sets P_FALL_ASLEEP; for example, Sleepy gives 0.6 and
    /// Adventurous gives 0.1. A trait with no case here keeps the 0.9 default.
    /// </summary>
    private void SetupPersonalitySpecifics()
    {
      var catData = (CatItemData)_catInstance.Data;
      CatTrait primaryTrait = catData.Traits[0];
      switch(primaryTrait)
      {
        case CatTrait.Friendly:
          {
            P_FALL_ASLEEP = 0.2f;
            break;
          }
        case CatTrait.Shy:
          {
            P_FALL_ASLEEP = 0.2f;
            break;
          }
        case CatTrait.Playful:
          {
            P_FALL_ASLEEP = 0.35f;
            break;
          }
        case CatTrait.Chill:
          {
            P_FALL_ASLEEP = 0.2f;
            break;
          }
        case CatTrait.Capricious:
          {
            P_FALL_ASLEEP = 0.5f;
            break;
          }
        case CatTrait.Curious:
          {
            P_FALL_ASLEEP = 0.5f;
            break;
          }
        case CatTrait.Gentle:
          {
            P_FALL_ASLEEP = 0.3f;
            break;
          }
        case CatTrait.Assertive:
          {
            P_FALL_ASLEEP = 0.25f;
            break;
          }
        case CatTrait.Goofy:
          {
            P_FALL_ASLEEP = 0.2f;
            break;
          }
        case CatTrait.Adventurous:
          {
            P_FALL_ASLEEP = 0.1f;
            break;
          }
        case CatTrait.Cuddly:
          {
            P_FALL_ASLEEP = 0.25f;
            break;
          }
        case CatTrait.Sleepy:
          {
            P_FALL_ASLEEP = 0.6f;
            break;
          }
        case CatTrait.Smart:
          {
            P_FALL_ASLEEP = 0.35f;
            break;
          }  
      }
    }
    
    #region Running logic per tick            
    /// <summary>
    /// Sets up the session once, then runs the per-frame loop until the session should conclude or
    /// suspend. Each round that a pair finishes can move the pair, choose and play the next pair
    /// and adjust bone attachment. After the loop it removes itself from the manager's state table
    /// and starts CleanupInteraction on the customer's behaviour.
    /// </summary>
    public IEnumerator RunInteraction()
    {      
      // Waits one frame before any setup.
      yield return null;

      CatItemData catData = (CatItemData)_catInstance.Data;
      // A trait match selects the perfect-match opening pair and effect; otherwise the normal one
      // is used.
      bool wasTraitMatch = _interactionManager.DetermineTraitMatch(_customerInstance, catData);
      InteractionBaseReward = _interactionManager.GetFinalBaseRewardForInteraction(_customerInstance, _catInstance);
      InteractionBonusReward = _interactionManager.GetFinalBonusRewardForInteraction(_customerInstance, _catInstance);
      // This cat stops being excess while the session runs; CleanupInteraction sets the flag back.
      _catInstance.IsExcessCat = false;
      _customerAI.SetRewardAmount(InteractionBaseReward, InteractionBonusReward);
      _customerAI.RunPayBonus(_catBehaviour);

      SkeletonAnimation customerSkeletonAnimation = _customerBehaviour.GetComponentInChildren<SkeletonAnimation>();
      _attachingBone = customerSkeletonAnimation.Skeleton.Bones.Where(i=>i.Data.Name == "Cat_Bone").FirstOrDefault();
      // From here the cat follows the customer's "Cat_Bone".
      _catBehaviour.AttachToCustomerBone(_customerBehaviour, _attachingBone);
      _customerBehaviour.StartInteraction();
      _catBehaviour.StartInteraction();
      
      TimeSpan timeLeft = (InteractionStartTime + SessionTime + InteractionSuspendDuration) - _timeManager.GetTime();
      // The customer's displayed end time includes the suspended duration, so a resumed session
      // shows the extended end.
      _customerBehaviour.SetInteractionTime(InteractionStartTime + SessionTime + InteractionSuspendDuration);
      _scrollViewManager.HideScrollView(true);
      _customerAI.SetCurrentAction(CustomerAction.InteractWithCat);
      _catAI.SetCurrentAction(CatAction.InteractWithCustomer);

      // Automatic sorting updates stay off during setup; they are turned back on once the opening
      // pair starts.
      LockRendererSortingOrders();

      // The customer keeps its current facing and the cat is turned the other way, so the two face
      // each other.
      _customerFacesRight = _customerAnimator.GetIsFacingRight();
      _customerAnimator.SetFaceRight(_customerFacesRight);
      _catAnimator.SetFaceRight(!_customerFacesRight);

      // Both animators stop their own ticks, so this coroutine decides what each one plays.
      _customerAnimator.DisableAnimatorTicks();
      _catAnimator.DisableAnimatorTicks();
      
      // Checked before the loop, so a session already past its end, for example one resumed late,
      // goes straight to cleanup.
      CheckShouldStopInteraction();
      while(!InteractionShouldConclude && !InteractionShouldSuspend)
      {
        if(!HasDoneMatchAnimation)
        {
          HasDoneMatchAnimation = true;

          // Initial makes the first ChooseNewAnimationPair call run RunInitialStateLogic.
          SetInteractionState(CatInteractionState.Initial);

          AnimationPairStartTime = _timeManager.GetTime();

          List<string> chosenAnimations = new List<string>();
          if(wasTraitMatch)
          {
            string customerAnimation;
            string catAnimation;

            // Perfect pairs come from male or female tables. A random customer animation key is
            // drawn first, then a random cat animation from that key's list.
            if(_customerManager.GetCustomerIsMale(_customerInstance))
            {
              customerAnimation = _interactionManager.PerfectMatchAnimationPairsMale.Keys.ToList().RandomItem();
              catAnimation = _interactionManager.PerfectMatchAnimationPairsMale[customerAnimation].RandomItem();
            }
            else
            {
              customerAnimation = _interactionManager.PerfectMatchAnimationPairsFemale.Keys.ToList().RandomItem();
              catAnimation = _interactionManager.PerfectMatchAnimationPairsFemale[customerAnimation].RandomItem();
            }
            
            _customerBehaviour.TraitMatchEffect.PlayAnimationOneShot("Perfect");
            
            chosenAnimations.Add(customerAnimation);
            chosenAnimations.Add(catAnimation);
          }
          else
          {
            string[] possibleCustomerAnimations = _interactionManager.NormalMatchAnimationPairs.Keys.ToArray();
            string customerAnimation = possibleCustomerAnimations.RandomItem();
            string catAnimation = _interactionManager.NormalMatchAnimationPairs[customerAnimation].RandomItem();

            _customerBehaviour.TraitMatchEffect.PlayAnimationOneShot("Normal");

            chosenAnimations.Add(customerAnimation);
            chosenAnimations.Add(catAnimation);
          }
          
          // RepositionCat runs as its own coroutine on the cat's behaviour and is not awaited for
          // the opening pair.
          _catBehaviour.StartCoroutine(RepositionCat(chosenAnimations));
          UnlockRendererSortingOrders();
          // The pair lasts as long as the longer of the two animations; for example, 2.4 s for the
          // customer and 3.1 s for the cat give a finish 3.1 s after the start.
          AnimationPairFinishTime = AnimationPairStartTime + TimeSpan.FromSeconds(BeginNewAnimationPair(chosenAnimations));
        }
        
        if (_timeManager.GetTime() > AnimationPairFinishTime)
        {
          bool decidedToMove = false;
          // Only Default and Standing_Hold roll for a move. Walking_Carry always moves, because
          // entering it means a carry is pending, and every other state stays put.
          if(_interactionState == CatInteractionState.Default 
          || _interactionState == CatInteractionState.Standing_Hold)
          {
            decidedToMove = UnityEngine.Random.value <= P_MOVE;
            // A customer outside the world bounds always moves, which takes the pair to a point
            // from the navigation manager.
            if(!_worldBounds.IsPointInBounds(_customerBehaviour.transform.position))
            {
              // Failsafe
              decidedToMove = true;
            }
          }
          else if(_interactionState == CatInteractionState.Walking_Carry)
          {
            decidedToMove = true;
          }
          if(decidedToMove)
          {
            // Yielding the nested coroutine suspends this loop until the move completes.
            yield return RunMoveLogic();
          }

          // An empty result means the state handler offered no pair this round, so nothing starts
          // and the next frame tries again.
          List<string> chosenAnimations = ChooseNewAnimationPair();
          if(chosenAnimations.Any())
          {
            _catBehaviour.StartCoroutine(RepositionCat(chosenAnimations));
            // Sorting is fixed for the coming pair from the cat animation, which is at index 1.
            LockRendererSortingOrders(chosenAnimations[1]);
            // Holds the pair until RepositionCat clears the flag, while still checking time so
            // that a session ending mid-walk breaks out.
            while(_waitForCatToReposition && !InteractionShouldConclude && !InteractionShouldSuspend)
            {
              CheckShouldStopInteraction();
              yield return null;
            }
            // The start time is taken after the wait, so time spent repositioning does not shorten
            // the pair.
            AnimationPairStartTime = _timeManager.GetTime();
            AnimationPairFinishTime = AnimationPairStartTime + TimeSpan.FromSeconds(BeginNewAnimationPair(chosenAnimations));
            // RepositionCat runs up to its first yield when started, so _attachmentDelay already
            // holds that call's value here.
            yield return new WaitForSeconds(_attachmentDelay);
            CheckShouldStopInteraction();
            if(!InteractionShouldConclude)
            {
              // Customer animations listed in CatIsFreeAnimations let the cat move off the bone;
              // all others pin it to the bone.
              if(_interactionManager.CatIsFreeAnimations.Contains(chosenAnimations[0]))
              {
                _catBehaviour.UnlockBoneAttachment();
              }
              else
              {
                _catBehaviour.LockBoneAttachment();
              }
            }
          }
        }

        // If the customer is more than one navigation cell from the claimed seat, the seat is
        // released, the current pair is cut short and the pair drops back to Standing_Hold.
        if(_targetFurnitureInteraction != null)
        {
          if((_targetFurnitureInteraction.transform.position - _customerBehaviour.transform.position).magnitude > _navigationManager.GetCellSize())
          {
            _targetFurnitureInteraction.Occupied = false;
            _targetFurnitureInteraction = null;
            AnimationPairFinishTime = _timeManager.GetTime();
            SetInteractionState(CatInteractionState.Standing_Hold);
          }
        }
        CheckShouldStopInteraction();
        yield return null;
      }
      // A suspended session hides the customer's timer widget.
      if(InteractionShouldSuspend)
      {
        _customerBehaviour.CustomerTimer.SetWidgetActive(false);
      }
      // Removing this instance first keeps its state from counting in other interactions' checks
      // during cleanup.
      _interactionManager.InteractionStates.Remove(this);
      _customerBehaviour.StartCoroutine(CleanupInteraction());
    }

    /// <summary>
    /// Returns 0 while suspending, so the pair finishes at once. Otherwise it records the customer
    /// animation, plays both animations and returns the longer duration in seconds.
    /// </summary>
    private float BeginNewAnimationPair(List<string> animationPair)
    {
      if(InteractionShouldSuspend)
      {
        return 0;
      }
      AnimationHistory.Add(animationPair[0]);      
      List<float> durations = new List<float>() {_customerAnimator.PlayAnimationAndGetDuration(animationPair[0]), _catAnimator.PlayAnimationAndGetDuration(animationPair[1])};
      return durations.Max();
    }

    /// <summary>
    /// Same contract as BeginNewAnimationPair, but it calls the animators' queue methods instead of
    /// their play methods.
    /// </summary>
    private float QueueNewAnimationPair(List<string> animationPair)
    {
      if(InteractionShouldSuspend)
      {
        return 0;
      }
      AnimationHistory.Add(animationPair[0]);
      List<float> durations = new List<float>() {_customerAnimator.QueueAnimationAndGetDuration(animationPair[0]), _catAnimator.QueueAnimationAndGetDuration(animationPair[1])};
      return durations.Max();
    }

    /// <summary>
    /// Dispatches on the current state, and the three sleep states share one handler. Walking_Carry
    /// and any state without a case leave the dictionary empty, so the result is an empty list.
    /// </summary>
    private List<string> ChooseNewAnimationPair()
    {
      // This value is always replaced before use when the dictionary is not empty.
      string customerAnimation = "Idle";
      _animationDict = new Dictionary<string, string[]>();
      switch (_interactionState)
      {
        case CatInteractionState.Initial:
        {
          RunInitialStateLogic();
          break;
        }
        case CatInteractionState.Default:
        {
          RunDefaultStateLogic();
          break;
        }
        case CatInteractionState.Standing_Hold:
        {
          RunStandingHoldStateLogic();
          break;
        }
        case CatInteractionState.Floor_Sleep:
        {
          RunSleepStateLogic();
          break;
        }
        case CatInteractionState.Standing_Sleep:
        {
          RunSleepStateLogic();
          break;
        }
        case CatInteractionState.Chair_Sleep:
        {
          RunSleepStateLogic();
          break;
        }
        case CatInteractionState.Floor:
        {
          RunFloorStateLogic();
          break;
        }
        case CatInteractionState.Patting:
        {
          RunPattingStateLogic();
          break;
        }
        case CatInteractionState.Chair:
        {
          RunChairStateLogic();
          break;
        }
      }
      if(!_animationDict.Any())
      {
        return new List<string>();
      }
      bool foundValidAnimation = false;
      // Draws a random customer animation. One the manager reports as playing is kept only with
      // P_REPEAT_ANIMATION chance; otherwise the loop draws again, and it ends as soon as a draw
      // is kept.
      while(!foundValidAnimation)
      {
        customerAnimation = _animationDict.Keys.ElementAt(UnityEngine.Random.Range(0, _animationDict.Count));
        foundValidAnimation = true;
        if(_interactionManager.AnimationIsPlaying(customerAnimation))
        {
          foundValidAnimation = UnityEngine.Random.value < P_REPEAT_ANIMATION;
        }
      }
      // The cat animation is drawn at random from the chosen key's list.
      string[] possibleCatAnimations = _animationDict[customerAnimation];
      string catAnimation = possibleCatAnimations.RandomItem();
      return new List<string>() {customerAnimation, catAnimation};
    }
    #endregion

    #region Move logic
    /// <summary>
    /// Walks the pair to a random world point or, with P_INTERACT_WITH_FURNITURE chance, to a free
    /// customer seat, which it claims. In Default or Initial the cat is freed from the bone and
    /// walks alongside. In Standing_Hold or Walking_Carry the customer carries the cat and the
    /// state becomes Walking_Carry until arrival. It yields each frame until both have arrived or
    /// the session stops, then restores facing, sorting and idle modes and records "Moved".
    /// </summary>
    private IEnumerator RunMoveLogic()
    {
      Vector2 randomPoint = _navigationManager.FindRandomPointInWorldArea();  
      bool shouldMoveToInteractWithFurniture = UnityEngine.Random.value <= P_INTERACT_WITH_FURNITURE;
      if(shouldMoveToInteractWithFurniture)
      {
        List<FurnitureInteractionType> validTypes = new List<FurnitureInteractionType>()
        {FurnitureInteractionType.CustomerSit, FurnitureInteractionType.CustomerSit_Tall, FurnitureInteractionType.CustomerSit_Short};
        List<FurnitureInteraction> unoccupied = _furnitureManager.UnoccupiedFurnitureInteractionPoints(validTypes);
        FurnitureInteraction selectedFurniture = null;
        if(unoccupied.Any())
        {
          // Random.Range with integers excludes the upper bound, so the index is always valid.
          selectedFurniture = unoccupied[UnityEngine.Random.Range(0, unoccupied.Count())];
          _targetFurnitureInteraction = selectedFurniture;
          // The seat is marked occupied at once, so other interactions' searches skip it.
          _targetFurnitureInteraction.Occupied = true;
          randomPoint = selectedFurniture.transform.position;
        }
      }
      switch (_interactionState)
      {
        case CatInteractionState.Default:
        {
          _catBehaviour.UnlockBoneAttachment();
          UnlockRendererSortingOrders();
          _customerAI.BeginWalkToPoint(randomPoint);
          _catAI.BeginRunToPoint(randomPoint);
          break;
        }
        case CatInteractionState.Initial:
        {
          _catBehaviour.UnlockBoneAttachment();
          UnlockRendererSortingOrders();
          _customerAI.BeginWalkToPoint(randomPoint);
          _catAI.BeginRunToPoint(randomPoint);
          break;
        }
        case CatInteractionState.Standing_Hold:
        {
          UnlockRendererSortingOrders();
          // Raises the customer's right arm and the cat's head, left ear and base sorting offsets
          // for the carrying pose.
          _customerAnimator.RArmOffset = 4;
          _catAnimator.HeadRendererOffset = 5;
          _catAnimator.LEarRendererOffset = 4;
          _catAnimator.OffsetSortingOrder(3);
          _catAnimator.ReferenceBehaviour = _customerBehaviour;
          _catAnimator.SetMode(AnimationMode.Carrying);
          _customerAI.BeginCarryToPoint(randomPoint);
          SetInteractionState(CatInteractionState.Walking_Carry);
          break;
        }
        case CatInteractionState.Walking_Carry:
        {
          UnlockRendererSortingOrders();
          _customerAnimator.RArmOffset = 4;
          _catAnimator.HeadRendererOffset = 5;
          _catAnimator.LEarRendererOffset = 4;
          _catAnimator.OffsetSortingOrder(3);
          _catAnimator.ReferenceBehaviour = _customerBehaviour;
          _catAnimator.SetMode(AnimationMode.Carrying);
          _customerAI.BeginCarryToPoint(randomPoint);
          SetInteractionState(CatInteractionState.Walking_Carry);
          break;
        }
      }

      // Runs until both customer and cat have reached the target, or until the session should
      // conclude or suspend.
      while ((!_catBehaviour.HasReachedTarget || !_customerBehaviour.HasReachedTarget) && !InteractionShouldConclude && !InteractionShouldSuspend)
      {
        if(_interactionState == CatInteractionState.Walking_Carry)
        {
          // A carried cat keeps facing opposite the customer as the customer turns during the
          // walk.
          _catAnimator.SetFaceRight(!_customerAnimator.GetIsFacingRight());
        }
        // When walking side by side and the cat arrives first, it is turned right if the customer
        // is to its left, otherwise left, and set to idle.
        if((_interactionState == CatInteractionState.Default 
        || _interactionState == CatInteractionState.Initial) 
        && _catBehaviour.HasReachedTarget)
        {
          if(_catAnimator.CurrentMode !=  AnimationMode.Stand_Idle)
          {
            if(_customerBehaviour.transform.position.x < _catBehaviour.transform.position.x )
            {
              _catAnimator.SetFaceRight(true);
            }
            else
            {
              _catAnimator.SetFaceRight(false);
            }
            _catAnimator.OffsetSortingOrder(10);
            _catAnimator.SetMode(AnimationMode.Idle);
          }
        }
        // A customer who arrives first stops its walk animation.
        if(_customerBehaviour.HasReachedTarget && _customerAnimator.CurrentMode !=  AnimationMode.Stand_Idle)
        {
          _customerAnimator.SetMode(AnimationMode.Idle);
        }

        CheckShouldStopInteraction();
        yield return null;
      }
      
      // Arrival ends the carry, so the next round uses the Standing_Hold logic.
      if(_interactionState == CatInteractionState.Walking_Carry)
      {
        SetInteractionState(CatInteractionState.Standing_Hold);
      }

      // Facing is re-evaluated because the pair may now stand near a world edge.
      UpdateCustomerFacing();
      AnimationHistory.Add("Moved");

      // Both AIs' movement is cleared before the animators are reset for the next pair.
      _catAI.MoveInterrupt();
      _customerAI.MoveInterrupt();
      _customerAnimator.SetMode(AnimationMode.Idle);
      _customerFacesRight = _customerAnimator.GetIsFacingRight();      
      _catAnimator.ReferenceBehaviour = null;
      _catAnimator.ResetRendererSortingOrders();
    }
    #endregion

    #region State Logic 
    /// <summary>
    /// The pick-up chance starts at P_FLOOR_TRANSITION (0.4) and drops by 0.1 for each interaction
    /// in the manager that is in Standing_Hold or Standing_Sleep. Two such interactions give 0.2,
    /// and four bring it to about zero. A pick-up sets Walking_Carry, so the next finished pair
    /// forces a carry move. Otherwise the state becomes Default with no pair, and Default's logic
    /// runs on the next frame.
    /// </summary>
    private void RunInitialStateLogic()
    {
      float standing_pickup_chance = P_FLOOR_TRANSITION;
      foreach (var interactionState in _interactionManager.InteractionStates.Values)
      {
        if(interactionState == CatInteractionState.Standing_Hold || interactionState == CatInteractionState.Standing_Sleep)
        {
          standing_pickup_chance -= 0.1f;
        }
      }

      float randomValue = UnityEngine.Random.value;
      bool hasPickedUp = randomValue < standing_pickup_chance;
      if(hasPickedUp)
      {
        _animationDict = _interactionManager.PickUpAnimationPairs;
        SetInteractionState(CatInteractionState.Walking_Carry);
      }    
      else
      {
        SetInteractionState(CatInteractionState.Default);
      }
    }

    /// <summary>
    /// Checks, in order: a claimed seat leads to the chair-sit pair and Chair state. Otherwise, the
    /// standing branch rolls 0.5 and the floor branch rolls P_FLOOR_TRANSITION, each only if its
    /// put-down key is absent from the last four history entries and no other interaction is in the
    /// matching state. If both pass, the floor branch wins because it runs second. Patting follows
    /// if neither passed and no other interaction is patting. Failing all of these, a random choice
    /// of the three is made without checking other interactions.
    /// </summary>
    private void RunDefaultStateLogic()
    {
      bool wasPutDownRecently = FindInAnimationHistory(_interactionManager.PutDownAnimationPairs.Keys.ElementAt(0), 3);
      bool shouldPutDown = !wasPutDownRecently;
      bool wasFloorPutDownRecently = FindInAnimationHistory(_interactionManager.FloorPutDownAnimationPairs.Keys.ElementAt(0), 3);
      bool shouldFloorPutDown = !wasFloorPutDownRecently;
      bool shouldTransitionState = false;
      
      if(_targetFurnitureInteraction != null)
      {
        _animationDict = _interactionManager.ChairSitAnimationPairs;
        SetInteractionState(CatInteractionState.Chair);
        return; // Early out
      }

      if(shouldPutDown)
      {
        shouldPutDown = UnityEngine.Random.value <= 0.5f;
      }
      if(shouldFloorPutDown)
      {
        shouldFloorPutDown = UnityEngine.Random.value <= P_FLOOR_TRANSITION;
      }
      if(shouldPutDown 
      && !OtherInteractionIsInState(CatInteractionState.Standing_Hold)
      && !OtherInteractionIsInState(CatInteractionState.Standing_Sleep))
      {
        SetInteractionState(CatInteractionState.Standing_Hold);
        _animationDict = _interactionManager.PickUpAnimationPairs;
        shouldTransitionState = true;
      }
      if(shouldFloorPutDown 
      && !OtherInteractionIsInState(CatInteractionState.Floor)
        && !OtherInteractionIsInState(CatInteractionState.Floor_Sleep))
      {
        SetInteractionState(CatInteractionState.Floor);
        _animationDict = _interactionManager.FloorPickUpAnimationPairs;
        shouldTransitionState = true;
      }   

      if(!shouldTransitionState && !OtherInteractionIsInState(CatInteractionState.Patting))
      {
        shouldTransitionState = true;
        SetInteractionState(CatInteractionState.Patting);
        _animationDict = _interactionManager.PattingPreAnimationPairs;
      }

      if(!shouldTransitionState)
      {
        CatInteractionState[] states = new[]{CatInteractionState.Default, CatInteractionState.Floor, CatInteractionState.Standing_Hold};
        CatInteractionState stateToCheck = states[UnityEngine.Random.Range(0, states.Length)];
        switch (stateToCheck)
        {
          case CatInteractionState.Default:
          {
            SetInteractionState(CatInteractionState.Patting);
            _animationDict = _interactionManager.PattingPreAnimationPairs;
            break;
          }
          case CatInteractionState.Floor:
          {
            SetInteractionState(CatInteractionState.Floor);
            _animationDict = _interactionManager.FloorPickUpAnimationPairs;
            break;
          }       
          case CatInteractionState.Standing_Hold:
          {
            SetInteractionState(CatInteractionState.Standing_Hold);
            _animationDict = _interactionManager.PickUpAnimationPairs;
            break;
          }       
        }          
      }
      return;            
    }

    /// <summary>
    /// Patting stops, with P_STOP_PATTING chance, only when the pre-pat key is absent from the last
    /// five entries and more than five seconds remain. Otherwise patting continues, and
    /// CleanupInteraction plays the post-pat pair at the end.
    /// </summary>
    private void RunPattingStateLogic()
    {
      bool wasRecentlyPatted = FindInAnimationHistory(
        _interactionManager.PattingPreAnimationPairs.Keys.ElementAt(0), 4);
      bool shouldStopPatting = !wasRecentlyPatted && !InteractionAlmostEnded();
      if(shouldStopPatting)
      {
        shouldStopPatting = UnityEngine.Random.value <= P_STOP_PATTING;
      }
      if(shouldStopPatting)
      {
        SetInteractionState(CatInteractionState.Default);   
        _animationDict = _interactionManager.PattingPostAnimationPairs;   
      }
      else
      {
        _animationDict = _interactionManager.PattingAnimationPairs;
      }
    }
    
    /// <summary>
    /// Looks at the last lookbackCount + 1 entries. With 10 entries and lookbackCount 3, the start
    /// is 9 - 3 = 6, so indices 6 to 9 are searched. A lookbackCount of 0 checks only the newest
    /// entry, and the start is clamped to 0 for short histories. An empty history returns false.
    /// </summary>
    private bool FindInAnimationHistory(string animationToFind, int lookbackCount)
    {
      if(AnimationHistory.Any())
      {
        int totalAnimations = AnimationHistory.Count - 1;
        int historyStart = totalAnimations - lookbackCount;
        historyStart = (historyStart < 0) ? 0 : historyStart;
        int historyCount = AnimationHistory.Count - (historyStart);
        List<string> recentHistory = AnimationHistory.GetRange(historyStart, historyCount);
        if(recentHistory.Contains(animationToFind))
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// A claimed seat switches to Chair with no pair this round. The put-down chance is P_PUT_DOWN,
    /// rolled only when the pick-up key is absent from the last seven entries, and it is forced
    /// when another interaction is in Standing_Hold or Standing_Sleep. Otherwise a tick happens
    /// with P_HOLD_TICK chance if no held pair is in the last five entries. A tick then falls
    /// asleep with P_FALL_ASLEEP chance, or else acts snobby with P_ACT_SNOBBY chance, or else
    /// plays a held pair.
    /// </summary>
    private void RunStandingHoldStateLogic()
    {
      bool wasRecentlyPickedUp = FindInAnimationHistory(_interactionManager.PickUpAnimationPairs.Keys.ElementAt(0), 6);
      bool shouldPutDown = !wasRecentlyPickedUp;
      if(_targetFurnitureInteraction != null)
      {
        SetInteractionState(CatInteractionState.Chair);
        return;
      }
      if(shouldPutDown)
      {
        shouldPutDown = UnityEngine.Random.value <= P_PUT_DOWN;
      }
      if(OtherInteractionIsInState(CatInteractionState.Standing_Hold) || OtherInteractionIsInState(CatInteractionState.Standing_Sleep))
      {
        shouldPutDown = true;
      }

      if(shouldPutDown)
      {
        SetInteractionState(CatInteractionState.Default);
        _animationDict = _interactionManager.PutDownAnimationPairs;
      }
      else 
      {
        bool wasRecentlyTicked = FindInAnimationHistory(_interactionManager.HeldAnimationPairs.Keys.ElementAt(0), 4);
        bool isTickTime = !wasRecentlyTicked;
        isTickTime = isTickTime && UnityEngine.Random.value <= P_HOLD_TICK;
        if(!isTickTime)
        {
          _animationDict = _interactionManager.HeldDefaultAnimation;
        }
        else
        {
          bool fallAsleepTrigger = UnityEngine.Random.value <= P_FALL_ASLEEP;
          
          if(fallAsleepTrigger)
          {
            SetInteractionState(CatInteractionState.Standing_Sleep);
            sleepLoopCount = 5;
            _animationDict = _interactionManager.HoldSleepAnimationPairs;
            }
          else
          {
            bool shouldBeSnobby = UnityEngine.Random.value < P_ACT_SNOBBY;
            if(shouldBeSnobby)
            {
              _animationDict = _interactionManager.SnobbyAnimationPairs;
            }
            else
            {
              _animationDict = _interactionManager.HeldAnimationPairs;
            } 
          }
        }
      }      
    }

    /// <summary>
    /// Keeps playing the sleep pairs for the current sleep state and returns to its awake state
    /// (Standing_Hold, Floor or Chair) when sleepLoopCount reaches zero. Default is only the
    /// fallback target and is never reached from the three sleep states.
    /// </summary>
    private void RunSleepStateLogic()
    {
      CatInteractionState targetState = CatInteractionState.Default;
      switch (_interactionState)
      {
        case CatInteractionState.Standing_Sleep:
        {
          _animationDict = _interactionManager.HoldSleepAnimationPairs;
          targetState = CatInteractionState.Standing_Hold;
          break;
        }
        case CatInteractionState.Floor_Sleep:
        {
          _animationDict = _interactionManager.FloorSleepAnimationPairs;
          targetState = CatInteractionState.Floor;
          break;
        }
        case CatInteractionState.Chair_Sleep:
        {
          _animationDict = _interactionManager.ChairSleepAnimationPairs;
          targetState = CatInteractionState.Chair;
          break;
        }
      }
      sleepLoopCount--;
      if(sleepLoopCount == 0)
        {
          SetInteractionState(targetState);
        }
    }

    /// <summary>
    /// The fall-asleep roll is drawn first but used last. Getting up, with P_GET_UP chance,
    /// requires the floor pick-up key to be absent from the last four entries and no other
    /// interaction in Default. A tick, with P_FLOOR_TICK chance, requires the floor pick-up key to
    /// be absent from the last five entries. Otherwise the cat falls asleep for five loops or plays
    /// a floor hold pair.
    /// </summary>
    private void RunFloorStateLogic()
    {
      bool wasRecentlyPickedUp = FindInAnimationHistory(_interactionManager.FloorPickUpAnimationPairs.Keys.ElementAt(0), 3);
      bool shouldPutDown = !wasRecentlyPickedUp;
      bool wasRecentlyTicked = FindInAnimationHistory(_interactionManager.FloorPickUpAnimationPairs.Keys.ElementAt(0), 4);
      bool isTickTime = !wasRecentlyTicked;
      bool fallAsleepTrigger = UnityEngine.Random.value <= P_FALL_ASLEEP;
      if(shouldPutDown)
      {
        shouldPutDown = UnityEngine.Random.value <= P_GET_UP;
        if(shouldPutDown 
        && !OtherInteractionIsInState(CatInteractionState.Default))
        {
          SetInteractionState(CatInteractionState.Default);
          _animationDict = _interactionManager.FloorPutDownAnimationPairs;
          return;
        }
      }
      if(isTickTime)
      {
        isTickTime = UnityEngine.Random.value <= P_FLOOR_TICK;
        if(isTickTime)
        {
          _animationDict = _interactionManager.FloorTickAnimationPairs;
          return;
        }
      }

      if(fallAsleepTrigger)
      {
        SetInteractionState(CatInteractionState.Floor_Sleep);
        sleepLoopCount = 5;
        _animationDict = _interactionManager.FloorSleepAnimationPairs;
      }
      else
      {
        _animationDict = _interactionManager.FloorHoldAnimationPairs;
      } 
    }
    
    /// <summary>
    /// When the newest entry is the chair-sit key, the transition pair plays first. Getting up,
    /// with P_GET_UP chance and only when no transition is in the last five entries, releases the
    /// seat and sets Walking_Carry, so the next finished pair forces a carry move. Ticks, sleep and
    /// plain chair pairs follow the same pattern as the floor logic.
    /// </summary>
    private void RunChairStateLogic()
    {
      bool wasSatInLastTurn = FindInAnimationHistory(_interactionManager.ChairSitAnimationPairs.Keys.ElementAt(0), 0);
      bool wasSatDownRecently = FindInAnimationHistory(_interactionManager.DefaultToChairTransitionAnimationPairs.Keys.ElementAt(0), 4);
      bool wasTickedRecently = FindInAnimationHistory(_interactionManager.ChairTickAnimationPairs.Keys.ElementAt(0), 4);
      bool shouldGetUp = !wasSatDownRecently;
      bool isTickTime = !wasTickedRecently;
      bool fallAsleepTrigger = UnityEngine.Random.value <= P_FALL_ASLEEP;
      if(wasSatInLastTurn)
      {
        _animationDict = _interactionManager.DefaultToChairTransitionAnimationPairs;
        return;
      }
      if(shouldGetUp)
        {
          shouldGetUp = UnityEngine.Random.value <= P_GET_UP;
          if(shouldGetUp)
          {
            _animationDict = _interactionManager.HeldDefaultAnimation;
            _targetFurnitureInteraction.Occupied = false;
            _targetFurnitureInteraction = null;
            SetInteractionState(CatInteractionState.Walking_Carry);
            return;       
          }
        }
      if(isTickTime)
      {
        isTickTime = UnityEngine.Random.value <= P_FLOOR_TICK;
        if(isTickTime)
        {
          _animationDict = _interactionManager.ChairTickAnimationPairs;
          return;
        }
      }
      if(fallAsleepTrigger)
      {
        SetInteractionState(CatInteractionState.Chair_Sleep);
        sleepLoopCount = 5;
        _animationDict = _interactionManager.ChairSleepAnimationPairs;
        return;
      }
        _animationDict = _interactionManager.ChairAnimationPairs;
    }
    #endregion

    #region Rendering and repositioning logic

    /// <summary>
    /// Stops both animators from updating their own sorting orders, so values set here stay until
    /// unlocked.
    /// </summary>
    private void LockRendererSortingOrders()
    {
      _catAnimator.ShouldUpdateRendererSortingOrder = false;
      _customerAnimator.ShouldUpdateRendererSortingOrder = false;
    }

    /// <summary>
    /// When the customer is at a claimed seat, the customer's base order is taken from the
    /// furniture renderer. The cat's base is then placed above the customer's. For example, with a
    /// customer base of 100, a pat animation gives cat 102, ear 104, head 106 and right arm 108;
    /// any other animation gives cat 103, ear 107, head 109 and right arm 105.
    /// </summary>
    private void LockRendererSortingOrders(string catAnimation)
    {
      LockRendererSortingOrders();
      if(_targetFurnitureInteraction != null)
      {
        // The furniture order is copied only when the seat's parent has a FurnitureBehaviour.
        var behaviour = _targetFurnitureInteraction.transform.parent.GetComponent<FurnitureBehaviour>();
        if(behaviour != null)
        {        
          _customerAnimator.BaseRenderer.sortingOrder = 
          behaviour.GetComponentInChildren<FurnitureAnimator>().Renderer.sortingOrder;
        }
      }
      int customerSortingOrder = _customerAnimator.BaseRenderer.sortingOrder;
      switch (catAnimation)
      {
        case "Stand_Pat":
        case "Stand_Pat_2":   
        case "Stand_Pat_Pre":   
        case "Stand_Pat_Post":   
        {
          _catAnimator.BaseRenderer.sortingOrder = customerSortingOrder + 2; 
          SetCatRenderersRelativeToBaseRenderer(2, 4);          
          SetCustomerRenderersRelativeToBaseRenderer(_customerAnimator.BackOffset, _customerAnimator.LArmOffset, 8);          
          break;
        }
        // Default
        default:
        {
          _catAnimator.BaseRenderer.sortingOrder = customerSortingOrder + 3;
          SetCatRenderersRelativeToBaseRenderer(4, 6);          
          SetCustomerRenderersRelativeToBaseRenderer(_customerAnimator.BackOffset, _customerAnimator.LArmOffset, 5);          
          break;
        }
      }
    }

    /// <summary>
    /// Resets sorting first, then re-enables automatic updates for both animators.
    /// </summary>
    private void UnlockRendererSortingOrders()
    {
      _catAnimator.ResetRendererSortingOrders();
      _customerAnimator.ResetRendererSortingOrders();
      _catAnimator.ShouldUpdateRendererSortingOrder = true;
      _customerAnimator.ShouldUpdateRendererSortingOrder = true;
    }

    /// <summary>
    /// Customer parts are placed at fixed offsets from the customer's current base order.
    /// </summary>
    private void SetCustomerRenderersRelativeToBaseRenderer(int backOffset, int LArmOffset, int RArmOffset)
    {
      int customerBaseRenderer = _customerAnimator.BaseRenderer.sortingOrder;
      _customerAnimator.BackRenderer.sortingOrder = customerBaseRenderer + backOffset;
      _customerAnimator.LArmRenderer.sortingOrder = customerBaseRenderer + LArmOffset;
      _customerAnimator.RArmRenderer.sortingOrder = customerBaseRenderer + RArmOffset;
    }

    /// <summary>
    /// Cat ear and head are placed at fixed offsets from the cat's current base order.
    /// </summary>
    private void SetCatRenderersRelativeToBaseRenderer(int LEarOffset, int headOffset)
    {
      int catBaseRenderer = _catAnimator.BaseRenderer.sortingOrder;
      _catAnimator.LEarRenderer.sortingOrder = catBaseRenderer + LEarOffset;
      _catAnimator.HeadRenderer.sortingOrder = catBaseRenderer + headOffset;
    }
    /// <summary>
    /// For cat animations that need the cat at a set spot beside the customer, works out that spot,
    /// mirrored by facing. For example, a customer at x 5 facing right gives x 4.2172437 for
    /// "Stand_Pat_Pre". "Pair_Succes" jumps there; the pick-up and pat cases walk there and make
    /// the main loop wait. Other animations leave the cat where it is.
    /// </summary>
    private IEnumerator RepositionCat(List<string> animationPair)
    {
      // Reset on every call, so only the walk-in cases below raise it to 0.2.
      _attachmentDelay = 0f;

      string catAnimation = animationPair[1];
      AnimationMode customerWaitMode = AnimationMode.Idle;
      bool needsToReposition = false;
      bool instantReposition = false;
      // After repositioning, the cat is turned to face opposite the customer.
      bool shouldFaceRightAfterReposition = !_customerFacesRight;
      Bone catBone = _catBehaviour.GetBodyBone();
      Vector2 catBonePosition = _catBehaviour.transform.TransformPoint(catBone.WorldX, catBone.WorldY, 0);
      Vector2 repositionLocation = Vector2.zero;
      // Exceptions
      switch (catAnimation)
      {
        case "Pair_Succes":
        {
          needsToReposition = true;
          instantReposition = true;
          float deltaX = _customerFacesRight ? -0.8f : 0.8f;
          repositionLocation = (Vector2)_customerBehaviour.transform.position + new Vector2(deltaX, 0);
          break;
        }
        case "Stand_Pat_Pre":
        {
          _attachmentDelay = 0.2f;
          needsToReposition = true;
          _waitForCatToReposition = true;
          customerWaitMode = AnimationMode.Stand_Look_Down;
          float deltaX = _customerFacesRight ? -0.7827563f : 0.7827563f;
          repositionLocation = (Vector2)_customerBehaviour.transform.position + new Vector2(deltaX, 0);
          break;
        }
        case "Floor_Hold_Pick_Up":
        {
          _attachmentDelay = 0.2f;
          needsToReposition = true;
          _waitForCatToReposition = true;
          customerWaitMode = AnimationMode.Floor_Sit_Look_Down;
          float deltaX = _customerFacesRight ? -0.75f : 0.75f;
          repositionLocation = (Vector2)_customerBehaviour.transform.position + new Vector2(deltaX, 0);
          break;
        }
        case "Stand_Hold_Pick_Up":
        {
          _attachmentDelay = 0.2f;
          needsToReposition = true;
          _waitForCatToReposition = true;
          customerWaitMode = AnimationMode.Stand_Look_Down;
          float deltaX = _customerFacesRight ? -0.38f : 0.38f;
          repositionLocation = (Vector2)_customerBehaviour.transform.position + new Vector2(deltaX, 0);
          break;
        }
        case "Chair_Hold_Pick_Up":
        {
          _attachmentDelay = 0.2f;
          needsToReposition = true;
          _waitForCatToReposition = true;
          customerWaitMode = AnimationMode.Chair_Sit_Look_Down;
          float deltaX = _customerFacesRight ? 0 : 0;
          repositionLocation = (Vector2)_customerBehaviour.transform.position + new Vector2(deltaX, 0);
          break;
        }
      }
      // A cat already within 0.1 units of the target needs no move, and the wait flag is cleared
      // so the loop continues at once.
      if((repositionLocation - (Vector2)_catBehaviour.transform.position).magnitude < 0.1f)
      {
        needsToReposition = false;
        _waitForCatToReposition = false;
      }
      if(needsToReposition)
      {
        // Customer
        _customerAnimator.SetMode(customerWaitMode);
        // Cat
        _catAnimator.OffsetSortingOrder(5);
        _catBehaviour.UnlockBoneAttachment();
        // The jump is immediate; the walk is followed frame by frame until the cat arrives or the
        // session stops.
        if(instantReposition)
        {
          _catBehaviour.JumpToPoint(repositionLocation);
        }
        else if(_waitForCatToReposition)
        {
          _catAI.BeginWalkToPoint(repositionLocation, true);
          while(!_catBehaviour.HasReachedTarget && !InteractionShouldConclude && !InteractionShouldSuspend)
          {
            CheckShouldStopInteraction();
            yield return null;
          }
        }
        _catAnimator.SetFaceRight(shouldFaceRightAfterReposition);
        // We always want the cat to be idle when it needs to wait for the customer (usually to play a looking down animation);
        _catAnimator.SetMode(AnimationMode.Idle);
        // The 0.25 s pause runs before the flag is released, so the main loop waits through it
        // too.
        yield return new WaitForSeconds(0.25f);
        _waitForCatToReposition = false;

      }
      yield return null;
    }

    /// <summary>
    /// If a point one unit to the right of the customer is outside the world bounds, the customer
    /// is set to face right; if one unit to the left is outside, the customer faces left. The cat
    /// then faces the other way.
    /// </summary>
    private void UpdateCustomerFacing()
    {
      _customerFacesRight = _customerAnimator.GetIsFacingRight();
      float worldBoundBuffer = 1f;
      if(!_worldBounds.IsPointInBounds((Vector2)_customerBehaviour.transform.position + new Vector2(worldBoundBuffer, 0)))
      {
        _customerFacesRight = true;
      }
      else if(!_worldBounds.IsPointInBounds((Vector2)_customerBehaviour.transform.position + new Vector2(-worldBoundBuffer, 0)))
      {
        _customerFacesRight = false;
      }
      _customerAnimator.SetFaceRight(_customerFacesRight);
      _catAnimator.SetFaceRight(!_customerFacesRight);
    }

    /// <summary>
    /// The offset is given for a customer facing left and its x is negated when the customer faces
    /// right; for example, (0.5, 0) with the customer facing right jumps the cat to the customer's
    /// x minus 0.5.
    /// </summary>
    private void SetCatRelativePosition(Vector2 positionRelativeToCustomer)
    {
      if(_customerFacesRight)
      {
        positionRelativeToCustomer.x = -positionRelativeToCustomer.x;
      }
      _catBehaviour.JumpToPoint((Vector2)_customerBehaviour.transform.position + positionRelativeToCustomer);
    }
    #endregion

    #region Interaction State Logic
    /// <summary>
    /// Rebuilds each DateTime from its ToBinary proxy and each TimeSpan from seconds.
    /// </summary>
    public override void OnAfterDeserialize()
    {
      base.OnAfterDeserialize();
      AnimationPairStartTime = DateTime.FromBinary(AnimationPairStartTimeProxy);
      SessionTime = TimeSpan.FromSeconds(SessionTimeProxy);
      InteractionStartTime = DateTime.FromBinary(InteractionStartTimeProxy);
      SuspendStartTime = DateTime.FromBinary(SuspendStartTimeProxy);
      ResumeTime = DateTime.FromBinary(ResumeTimeProxy);
      InteractionSuspendDuration = TimeSpan.FromSeconds(InteractionSuspendDurationProxy);
    }


    /// <summary>
    /// Copies each DateTime to a ToBinary proxy and each TimeSpan to total seconds before saving.
    /// </summary>
    public override void OnBeforeSerialize()
    {
      base.OnAfterDeserialize();
      AnimationPairStartTimeProxy = AnimationPairStartTime.ToBinary();
      SessionTimeProxy = SessionTime.TotalSeconds;
      InteractionStartTimeProxy = InteractionStartTime.ToBinary();
      SuspendStartTimeProxy = SuspendStartTime.ToBinary();
      ResumeTimeProxy = ResumeTime.ToBinary();
      InteractionSuspendDurationProxy = InteractionSuspendDuration.TotalSeconds;
      // Before saving, the history is cut to its last entry (or left empty), so
      // recent-history checks after a reload only see that one animation.
      AnimationHistory = AnimationHistory.Count > 0 ? AnimationHistory.GetRange(AnimationHistory.Count-1, 1) : new List<string>();
    }

    /// <summary>
    /// Negative once the session has run past its end.
    /// </summary>
    public TimeSpan GetTimeLeftInInteraction()
    {
      return (InteractionStartTime + SessionTime + InteractionSuspendDuration) - _timeManager.GetTime();
    }

    /// <summary>
    /// Only ever sets the conclude flag; it never clears it.
    /// </summary>
    private void CheckShouldStopInteraction()
    {
      if(GetTimeLeftInInteraction() <= TimeSpan.Zero)
      {
        InteractionShouldConclude = true;
      }
    }

    /// <summary>
    /// Ends the cat's interaction, restarts both animators' coroutines, frees the cat from the bone
    /// and hands sorting back to the animators.
    /// </summary>
    public void RevertBehaviourStatus()
    {
      _catBehaviour.EndInteraction();
      _catAnimator.ResumeCoroutines();
      _customerAnimator.ResumeCoroutines();
      _catBehaviour.UnlockBoneAttachment();
      UnlockRendererSortingOrders();
    }

    // Cleanup to reset sorting orders, as we set them for the duration of the interaction        
    public IEnumerator CleanupInteraction()
    {
      // The closing pair is the first pair of the put-down table that matches the state: standing,
      // floor, post-pat or chair. Default, Initial and Walking_Carry have no case, so no pair is
      // added and cleanup only waits for a pair already running.
      _catBehaviour.LockBoneAttachment();
      // Reverses the flag cleared in RunInteraction.
      _catInstance.IsExcessCat = true;
      List<string> chosenAnimations = new List<string>();
      string customerAnimation;
      switch (_interactionState)
      {
        case CatInteractionState.Standing_Hold:
        case CatInteractionState.Standing_Sleep:
        {
          customerAnimation = _interactionManager.PutDownAnimationPairs.Keys.ElementAt(0);
          chosenAnimations.Add(customerAnimation);
          chosenAnimations.Add(_interactionManager.PutDownAnimationPairs[customerAnimation][0]);          
          break;
        }
        case CatInteractionState.Floor:
        case CatInteractionState.Floor_Sleep:
        {
          customerAnimation = _interactionManager.FloorPutDownAnimationPairs.Keys.ElementAt(0);
          chosenAnimations.Add(customerAnimation);
          chosenAnimations.Add(_interactionManager.FloorPutDownAnimationPairs[customerAnimation][0]);          
          break;
        }
        case CatInteractionState.Patting:
        {
          customerAnimation = _interactionManager.PattingPostAnimationPairs.Keys.ElementAt(0);
          chosenAnimations.Add(customerAnimation);
          chosenAnimations.Add(_interactionManager.PattingPostAnimationPairs[customerAnimation][0]);          
          break;
        }
        case CatInteractionState.Chair:
        case CatInteractionState.Chair_Sleep:
        {
          customerAnimation = _interactionManager.ChairPutDownAnimationPairs.Keys.ElementAt(0);
          chosenAnimations.Add(customerAnimation);
          chosenAnimations.Add(_interactionManager.ChairPutDownAnimationPairs[customerAnimation][0]);          
          _targetFurnitureInteraction.Occupied = false;
          break;
        }
      }
      // Only a complete pair is played.
      if(chosenAnimations.Count == 2)
      {
        AnimationPairFinishTime = _timeManager.GetTime() + TimeSpan.FromSeconds(BeginNewAnimationPair(chosenAnimations));
      }

      // Waits out the closing pair or whatever pair is still running.
      while (AnimationPairFinishTime - _timeManager.GetTime() > TimeSpan.Zero)
      {
        yield return null;
      }      
      RevertBehaviourStatus();
      // The suspend request takes priority over conclusion; a suspended session records when it
      // paused, for ResumeInteraction.
      if(InteractionShouldSuspend)
      {
        InteractionIsSuspended = true;
        SuspendStartTime = _timeManager.GetTime();
      }
      else if (InteractionShouldConclude)
      {
        InteractionHasConcluded = true;
      }

    }

    /// <summary>
    /// The suspended duration is resume time minus suspend start, so a pause from 10:00 to 10:03
    /// adds three minutes to the end. It then hands the customer AI back to this instance and
    /// restarts the loop.
    /// </summary>
    public void ResumeInteraction()
    {
      ResumeTime = _timeManager.GetTime();
      InteractionShouldSuspend = false;
      InteractionIsSuspended = false;
      InteractionSuspendDuration = ResumeTime - SuspendStartTime;
      _customerAI.InteractionInstance = this;
      _customerBehaviour.StartCoroutine(RunInteraction());
    }

    /// <summary>
    /// The manager check skips this instance itself.
    /// </summary>
    private bool OtherInteractionIsInState(CatInteractionState newInteractionState)
    {
      return _interactionManager.OtherInteractionIsInState(this, newInteractionState);
    }

    
    /// <summary>
    /// True when five seconds or less remain, including after the end.
    /// </summary>
    private bool InteractionAlmostEnded()
    {
      return ((InteractionStartTime + SessionTime + InteractionSuspendDuration) - _timeManager.GetTime()) <= TimeSpan.FromSeconds(5);
    }

    /// <summary>
    /// Informs the interaction manager before updating the local field, so checks made by other
    /// interactions through OtherInteractionIsInState see this state.
    /// </summary>
    private void SetInteractionState(CatInteractionState newInteractionState)
    {
      _interactionManager.InteractionEnteredState(this, newInteractionState);
      _interactionState = newInteractionState;
    }
    #endregion
  }
}
