/*
 * A tappable marker in the world that starts a minigame. The factory's Create builds the
 * behaviour, pairs it with a new MinigameInitiatorInstance, sets ReferenceInstance and calls
 * SetupMinigame, which picks the sprite and minigame type. A cat reference gives paw-print
 * cleaning, sometimes as a coffee spill. A customer reference only gets the default tilt. Any
 * other reference, including null, gives a reward chest at ChestWorldPosition. Tapping or Click
 * creates the minigame, removes the guidance target and destroys both the marker and its thought
 * bubble.
 */
using CatCafe.Instances;
using CatCafe.Enums;
using CatCafe.Managers;
using Zenject;
using UnityEngine.EventSystems;
using Runaway.Extensions;
using CatCafe.Data;
using UnityEngine;
using System.Collections;

namespace CatCafe.Behaviours
{
    public class MinigameInitiator : BehaviourBase
    {
        public class Factory : Factory<MinigameInitiator> { 
            public MinigameInitiator Create(ItemInstance referenceInstance)
            {
                // The Zenject factory's Create builds and injects the object, so Initialize has
                // already found _spriteRenderer when SetupMinigame runs.
                MinigameInitiator instance = Create();

                MinigameInitiatorInstance minigameInitiatorInstance = new MinigameInitiatorInstance();
                // The pairing happens before SetupMinigame, which reads ItemInstance as a
                // MinigameInitiatorInstance.
                minigameInitiatorInstance.SetBehaviour(instance, false);
                // This must be set before SetupMinigame, because its type chooses the branch.
                instance.ReferenceInstance = referenceInstance;
                instance.SetupMinigame();
                return instance;
            }
        }
        public ItemInstance ReferenceInstance;

        private ThoughtBubbleManager _thoughtBubbleManager;
        private MinigameManager _minigameManager;
        private FurnitureManager _furnitureManager;
        private ResourceManager _resourceManager;
        private HintsManager _hintManager;
        private WorldManager _worldManager;
        private TimeManager _timeManager;

        private SpriteRenderer _spriteRenderer;

        #region Setup
        [Inject]
        private void Initialize(ThoughtBubbleManager thoughtBubbleManager, MinigameManager minigameManager, FurnitureManager furnitureManager, ResourceManager resourceManager, HintsManager hintManager, WorldManager worldManager, TimeManager timeManager)
        {
            _thoughtBubbleManager = thoughtBubbleManager; 
            _minigameManager = minigameManager;
            _furnitureManager = furnitureManager;
            _resourceManager = resourceManager;
            _hintManager = hintManager;
            _worldManager = worldManager;
            _timeManager = timeManager;
            
            // The bubble starts hidden. The Start coroutine shows it one frame later.
            ThoughtBubble = _thoughtBubbleManager.CreateEmptyThoughtBubble(this);

            ThoughtBubble.Hide();

            ThoughtBubble.SetTarget(transform);

            ThoughtBubble.BubbleOffset = new Vector2(0.5f, 0.8f);

            ThoughtBubble.SetAttentionIcon(_resourceManager.GetSpriteFromEnum(IconSpriteType.Attention));

            _spriteRenderer = transform.SearchForNamedChild<SpriteRenderer>("MinigameInitiatorRenderer");

            // This subscription is removed in OnDestroy.
            _furnitureManager.OnFurnitureModeSet += HandleFurnitureModeSet;
        }

        public void SetupMinigame() 
        {
            // A -50 degree z tilt is the default. The coffee-spill and chest branches set it back
            // to zero.
            _spriteRenderer.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -50f));

            if (ReferenceInstance is CatInstance)
            {
                SetupMinigame(ReferenceInstance as CatInstance);

                if (CleaningMGType == CleaningMGType.CoffeeSpill)
                {
                    _spriteRenderer.transform.localRotation = Quaternion.Euler(Vector3.zero);
                }
            }
            else if (ReferenceInstance is CustomerInstance)
            {
                SetupMinigame(ReferenceInstance as CustomerInstance);
            }
            else
            {
                // ChestWorldPosition must be set before this branch runs. The two-argument Vector3
                // sets z to 0.
                transform.position = new Vector3(ChestWorldPosition.x, ChestWorldPosition.y);
                _spriteRenderer.transform.localRotation = Quaternion.Euler(Vector3.zero);
                _spriteRenderer.sprite = _resourceManager.GetSpriteFromMinigame("MiniRewardBox");
                _spriteRenderer.sortingLayerName = "Default";
                // The chest uses a fixed order on the Default layer rather than an order worked
                // out from its position.
                _spriteRenderer.sortingOrder = -905;
                _worldManager.SetLastVideoMinigemaPlayTime(_timeManager.GetTime());
                (ItemInstance as MinigameInitiatorInstance).MinigameType = MinigameType.OpenCompartments;
                _hintManager.SoftGuidance.SetTargetToGuideTowards(ItemInstance.Behaviour.transform);
            }
        }

        private void SetupMinigame(CatInstance instance)
        {
            (ItemInstance as MinigameInitiatorInstance).MinigameType = MinigameType.CleanPawPrints;
            _hintManager.SoftGuidance.SetTargetToGuideTowards(ItemInstance.Behaviour.transform);
            
            // Random.value is in [0, 1], so about a quarter of cats give a spill. For example, 0.8
            // gives CoffeeSpill and 0.75 gives Paws.
            CleaningMGType = UnityEngine.Random.value > 0.75f ? CleaningMGType.CoffeeSpill : CleaningMGType.Paws;

            switch (CleaningMGType)
            {
                // Paws keeps the sprite the marker already has.
                case CleaningMGType.Paws:
                    break;
                case CleaningMGType.CoffeeSpill:
                    _spriteRenderer.sprite = Resources.Load<Sprite>("Sprites/Minigames/PawprintMinigame/EnvSpill");
                    break;
                default:
                    break;
            }
        }

        private void SetupMinigame(CustomerInstance instance)
        {

        }

        #endregion

        public void Click()
        {
            // Click does the same teardown as a tap, but it skips the CleaningMGType check.
            _minigameManager.CreateMinigame(ItemInstance as MinigameInitiatorInstance);

            _hintManager.SoftGuidance.RemoveTargetToGuideTowards(ItemInstance.Behaviour.transform);

            // Destroy takes effect at the end of the frame. The bubble is a separate object, so it
            // is destroyed on its own.
            Destroy(gameObject);
            Destroy(ThoughtBubble.gameObject);

        }

        public CleaningMGType CleaningMGType;

        protected override void Start()
        {
            base.Start();
            StartCoroutine(WaitToShowThoughtBubble());
        }

        public ThoughtBubble ThoughtBubble;

        IEnumerator WaitToShowThoughtBubble()
        {
            // The one-frame wait places the bubble at the marker's position after Start's frame,
            // then asks it to show.
            yield return 0;
            ThoughtBubble.JumpToPoint(transform.position);
            ThoughtBubble.TryShow();
        }

        public Vector2 ChestWorldPosition; // just storing temporarily for saving our position of chest minigame start point the first time its initilized

        public override void OnTapStart(PointerEventData data)
        {
            // With a reference, a minigame is made only for the Paws and CoffeeSpill types. Any
            // other value skips creation but still runs the teardown below. With no reference (the
            // chest), a minigame is always made.
            if (ReferenceInstance != null)
            {
                switch (CleaningMGType)
                {
                    case CleaningMGType.Paws:
                        _minigameManager.CreateMinigame(ItemInstance as MinigameInitiatorInstance);
                        break;
                    case CleaningMGType.CoffeeSpill:
                        _minigameManager.CreateMinigame(ItemInstance as MinigameInitiatorInstance);
                        _spriteRenderer.sprite = Resources.Load<Sprite>("Sprites/Minigames/PawprintMinigame/EnvSpill");
                        break;
                    default:
                        break;
                }
            }
            else
            {
                Debug.Log("Creating the game");
                _minigameManager.CreateMinigame(ItemInstance as MinigameInitiatorInstance);
            }
            
            _hintManager.SoftGuidance.RemoveTargetToGuideTowards(ItemInstance.Behaviour.transform);

            Destroy(gameObject);
            Destroy(ThoughtBubble.gameObject);
        }

        public override void OnDestroy()
        {
            // This removes the handler added in Initialize, so the furniture manager stops calling
            // into this destroyed marker.
            _furnitureManager.OnFurnitureModeSet -= HandleFurnitureModeSet;
        }
    }
}
