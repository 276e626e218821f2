/*
 * Drives the Spine skeleton of one café customer. It fills the inherited lookup tables that map
 * animation modes to poses, finds the base, arm and back mesh renderers, and keeps their sorting
 * orders in step with the customer's position. A customer's look comes from a CustomerRandomizer,
 * which either reapplies parts already stored for the CustomerInstance or rolls a new set and
 * records it on the instance. A coroutine plays a blink on Spine track 1 every two to six seconds.
 * SetupManagers must run before ApplyCustomerInstanceToAnimator, because the randomizer is built
 * from the manager fields.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Spine;
using CatCafe.Behaviours;
using System;
using CatCafe.Data;
using Random = UnityEngine.Random;
using CatCafe.Enums;
using CatCafe.CustomerGenerator;
using CatCafe.Instances;
using CatCafe.Managers;

namespace CatCafe.Animators
{
    public class CustomerAnimator : AnimatorBase
    {
        private DataManager _dataManager;
        private PartLookupManager _partLookupManager;
        private CustomerNameManager _customerNameManager;
        private WorldManager _worldManager;
        private CustomerManager _customerManager;
        private ResourceManager _resourceManager;
        /// <summary>
        /// The right arm, left arm and back have their own renderers so they can be layered around
        /// the body. SetupAnimator fills these fields by child object name.
        /// </summary>
        public MeshRenderer RArmRenderer;
        public MeshRenderer LArmRenderer;
        public MeshRenderer BackRenderer;
        /// <summary>
        /// These are added to the position-based sorting order of each renderer. They are public,
        /// so callers can move a limb in front of or behind other sprites.
        /// ResetRendererSortingOrders puts them back to the defaults below.
        /// </summary>
        public int RArmOffset = 0;
        public int LArmOffset = 0;
        public int BackOffset = 0;

        /// <summary>
        /// The defaults put the right arm highest (3), then the back (2), then the left arm (1),
        /// all above the same position-based order.
        /// </summary>
        private readonly int R_ARM_OFFSET_DEFAULT = 3;
        private readonly int L_ARM_OFFSET_DEFAULT = 1;
        private readonly int BACK_OFFSET_DEFAULT = 2;

        public CustomerRandomizer CustomerRandomizer;

        public CustomerInstance _customerInstance;

        /// <summary>
        /// Handle of the running blink coroutine, kept so that a restart can stop it first.
        /// </summary>
        private Coroutine _blinkCoroutine;

        private CoroutineRunner _coroutineRunner;

        /// <summary>
        /// Bounds in seconds for the random gap between blinks.
        /// </summary>
        private float _blinkPeriodMin = 2f;
        private float _blinkPeriodMax = 6f;

        public void SetupManagers(DataManager dataManager, PartLookupManager partLookupManager, WorldManager worldManager, CustomerNameManager customerNameManager, CoroutineRunner coroutineRunner, CustomerManager customerManager, ResourceManager resourceManager)
        {
            _dataManager = dataManager;
            _partLookupManager = partLookupManager;
            _worldManager = worldManager;
            _customerNameManager = customerNameManager;
            _coroutineRunner = coroutineRunner;
            _customerManager = customerManager;
            _resourceManager = resourceManager;
        }

        public override void Tick()
        {
            base.Tick();
            // Sorting orders are recomputed only when the inherited flag asks for it, not on every
            // tick.
            if (ShouldUpdateRendererSortingOrder)
            {
                UpdateRendererSortingOrders();
            }
        }

        public void SetupAnimator()
        {
            // Several modes list more than one pose, such as Walking ("Walk", "Walk_Tick") and
            // Sitting_Couch. Unsure reuses "Idle", and WaitForKitten reuses "Floor_Sit".
            _modesToPoses = new Dictionary<AnimationMode, string[]>()
            {
                { AnimationMode.Entering,               new string[]{"Enter"} },
                { AnimationMode.Walking,                new string[]{"Walk", "Walk_Tick"} },
                { AnimationMode.Idle,                   new string[]{"Idle"} },
                { AnimationMode.Sitting_Floor,          new string[]{"Floor_Sit"} },
                { AnimationMode.Sitting_Couch,          new string[]{"Sofa_Sit", "Sofa_Sit2"} },
                { AnimationMode.Conversing,             new string[]{"Talk"} },
                { AnimationMode.Interacting,            new string[]{"Stand_Pat"} },
                { AnimationMode.Unsure,                 new string[]{"Idle"} },
                { AnimationMode.Excited,                new string[]{"Tap_Wait2"} },
                { AnimationMode.WaitForKitten,          new string[]{"Floor_Sit"} },
                { AnimationMode.Laughing,               new string[]{"Talk_Listen"} },
                { AnimationMode.Waiting,                new string[]{"Tap_Wait", "Tap_Wait3"} },
                { AnimationMode.Wait_No_Pre,            new string[]{"Tap_Wait", "Tap_Wait3"} },
                { AnimationMode.Interacting_Kitten_A,   new string[]{"Stand_Hold_Kitten_1"} },
                { AnimationMode.Interacting_Kitten_B,   new string[]{"Stand_Hold_Kitten_2"} },
                { AnimationMode.Interacting_Kitten_C,   new string[]{"Stand_Hold_Kitten_3"} },
                { AnimationMode.Carrying,               new string[]{"Stand_Hold_Walk"} },
                { AnimationMode.Leaving,                new string[]{"Walk"} },
                { AnimationMode.Stand_Look_Down,        new string[]{"Idle_Look_Down"} },
                { AnimationMode.Floor_Sit_Look_Down,    new string[]{"Floor_Sit_Look_Down"} },
                { AnimationMode.Chair_Sit_Look_Down,    new string[]{"Chair_Sit_Look_Down"} }
            };
            // Tick animations that follow a pose. "Talk" maps to itself.
            _posesToTicks = new Dictionary<string, List<string>>()
            {
                { "Floor_Sit",  new List<string>{"Floor_Sit_Tick"} },
                { "Idle",       new List<string>{"Idle_Tick"} },
                { "Sofa_Sit",   new List<string>{"Sofa_Sit_Tick"} },
                { "Talk",       new List<string>{"Talk"} }
            };
            // Only Waiting and Leaving have pre-animations. Wait_No_Pre shares Waiting's poses but
            // has no "Tap_Wait_Pre" lead-in.
            _modesToPres = new Dictionary<AnimationMode, string[]>()
            {
                { AnimationMode.Waiting,     new string[]{"Tap_Wait_Pre"} },
                { AnimationMode.Leaving,     new string[]{"Walk_Exit", "Walk_Exit_2"} }
		};
            // Fixed durations, in seconds, for the named tick animations.
            _ticksToDurations = new Dictionary<string, float>()
            {
                { "Idle_Tick", 20f },
                { "Idle_Tick_2", 2f }
            };

            // The skeleton and its AnimationState must be found before SetMode, which plays the
            // Idle pose through them.
            SkeletonAnimation = GetComponentInChildren<SkeletonAnimation>();
            _animationState = SkeletonAnimation.AnimationState;

            SetMode(AnimationMode.Idle);

            // Renderers are matched by GameObject name, and any other name is ignored. A role with
            // no matching child keeps whatever its field already held.
            MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
            foreach (var renderer in renderers)
            {
                switch (renderer.name)
                {
                    case "Base":
                        BaseRenderer = renderer;
                        break;
                    case "R_Arm":
                        RArmRenderer = renderer;
                        break;
                    case "L_Arm":
                        LArmRenderer = renderer;
                        break;
                    case "Back":
                        BackRenderer = renderer;
                        break;
                }
            }

            // Offsets are reset only after the renderers have been found. ReadyForStartup is
            // called last.
            ResetRendererSortingOrders();

            ReadyForStartup();
        }

        public override void GameStarted()
        {
            base.GameStarted();

            // Unity's overloaded comparison treats a destroyed component as null, so this skips
            // starting the blink on a destroyed customer.
            if (this != null)
            {
                StartBlinkRoutine();
            }
        }

        public void ApplyCustomerInstanceToAnimator(CustomerInstance customerInstance, bool instant)
        {
            _customerInstance = customerInstance;

            // A fresh randomizer is built on every call, wired to this animator and to the
            // managers set by SetupManagers.
            CustomerRandomizer = new CustomerRandomizer(_dataManager, _partLookupManager, _worldManager, this, _customerNameManager, _coroutineRunner, _resourceManager);


            // An instance that already has random data gets its stored parts reapplied, so the
            // same customer looks the same each time. Otherwise a new look is rolled and saved.
            if (customerInstance.HasRandomInstanceGenerated)
            {
                CustomerRandomizer.ApplyCustomerParts(_customerManager.GetCustomerParts(_customerInstance), instant);
                customerInstance.HasRandomInstanceGenerated = true;
            }
            else
            {
                GenerateNewRandomCustomer(instant);
            }

            StartBlinkRoutine();
        }

        public void StartBlinkRoutine()
        {
            // Stopping the old coroutine first keeps GameStarted and
            // ApplyCustomerInstanceToAnimator from running two blink loops at once.
            if (_blinkCoroutine != null)
            {
                StopCoroutine(_blinkCoroutine);
            }

            // Unity cannot start a coroutine on an inactive or disabled component, so the blink is
            // skipped in that case.
            if (isActiveAndEnabled)
                _blinkCoroutine = StartCoroutine(BlinkCoroutine());
        }

        private IEnumerator BlinkCoroutine()
        {
            // Timing uses wall-clock DateTime, not Unity time. Example: if Random.Range returns
            // 3.5, the first blink falls 3.5 seconds from now. Each frame checks whether that
            // moment has passed; if so, it plays "Blink_Normal" once on track 1 without looping
            // and draws a new gap of 2 to 6 seconds.
            DateTime nextBlinkTime = DateTime.Now + TimeSpan.FromSeconds(Random.Range(_blinkPeriodMin, _blinkPeriodMax));

            while (true)
            {
                if (nextBlinkTime - DateTime.Now <= TimeSpan.Zero)
                {
                    _animationState.SetAnimation(1, "Blink_Normal", false);
                    nextBlinkTime = DateTime.Now + TimeSpan.FromSeconds(Random.Range(_blinkPeriodMin, _blinkPeriodMax));
                }

                // Yielding 0 resumes the loop on the next frame.
                yield return 0;
            }
        }

        /// <summary>
        /// Needs CustomerRandomizer and _customerInstance, both of which
        /// ApplyCustomerInstanceToAnimator sets. The rolled map is stored and the flag is set, so
        /// later calls reuse it.
        /// </summary>
        public void GenerateNewRandomCustomer(bool instant)
        {
            var map = CustomerRandomizer.RandomizeCustomer(instant);

            _customerInstance.RandomCustomerInstance = map;
            _customerInstance.HasRandomInstanceGenerated = true;
        }

        public override void SetMode(AnimationMode mode)
        {
            base.SetMode(mode);
        }

        public void HaltAnimation()
        {
            // A time scale of 0 freezes every track of the AnimationState. ResumeAnimation sets it
            // back to normal speed.
            _animationState.TimeScale = 0f;
        }

        public void ResumeAnimation()
        {
            _animationState.TimeScale = 1f;
        }

        /// <summary>
        /// The animation loops on the given track and replaces whatever that track was playing.
        /// </summary>
        public void SetAnimationOnTrack(string animationName, int trackIndex)
        {
            SkeletonAnimation.AnimationState.SetAnimation(trackIndex, animationName, true);
        }

        public void SetMixDuration(float duration)
        {
            // Writes the default crossfade time on the skeleton's data asset, not on this
            // AnimationState.
            SkeletonAnimation.SkeletonDataAsset.defaultMix = duration;
        }

        public override float PlayAnimationAndGetDuration(string animation)
        {
            float duration = base.PlayAnimationAndGetDuration(animation);

            return duration;
        }

        public override void ResetRendererSortingOrders()
        {
            base.ResetRendererSortingOrders();

            // Restores the limb offsets after the base reset, undoing any changes callers made.
            RArmOffset = R_ARM_OFFSET_DEFAULT;
            LArmOffset = L_ARM_OFFSET_DEFAULT;
            BackOffset = BACK_OFFSET_DEFAULT;
        }

        public override void UpdateRendererSortingOrders()
        {
            base.UpdateRendererSortingOrders();

            // Each extra renderer gets the coordinate-based order plus its own offset plus the
            // layer offset. Example: a coordinate order of 100 and a layer offset of 0 give right
            // arm 103, back 102 and left arm 101. A null renderer is skipped.
            if (RArmRenderer != null)
            {
                RArmRenderer.sortingOrder = CalculateSortingOrderFromCoordinate(transform.position);
                RArmRenderer.sortingOrder += RArmOffset + _sortingLayerOffset;
            }

            if (LArmRenderer != null)
            {
                LArmRenderer.sortingOrder = CalculateSortingOrderFromCoordinate(transform.position);
                LArmRenderer.sortingOrder += LArmOffset + _sortingLayerOffset;
            }

            if (BackRenderer != null)
            {
                BackRenderer.sortingOrder = CalculateSortingOrderFromCoordinate(transform.position);
                BackRenderer.sortingOrder += BackOffset + _sortingLayerOffset;
            }
        }

        public void ResetSkin()
        {
            // Switches the skeleton back to the skin named "1".
            SkeletonAnimation.skeleton.SetSkin("1");
        }


    }
}
