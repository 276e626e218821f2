/*
 * Drives one customer's interaction with up to three kittens at once. Each kitten sits at the same
 * index in six parallel lists: instances, IDs, behaviours, AIs, animators and start times. Adding
 * a kitten records its start time and runs a coroutine on the customer's behaviour. The coroutine
 * interrupts the kitten, spawns a token reward, jumps it to the customer and locks sprite sorting
 * orders. Once that kitten's duration passes, the coroutine unlocks and removes it. When the last
 * kitten leaves, the interaction is concluded, and the customer's animation mode follows the
 * current kitten count.
 */
using CatCafe.AI;
using CatCafe.Animators;
using CatCafe.Behaviours;
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Managers;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CatCafe.Instances {

    [Serializable]
    public class KittenInteractionInstance : InteractionInstance {

        /// <summary>
        /// The cap matches the three kitten-count animation modes in UpdateCustomerAnimation.
        /// </summary>
        public static int MAX_KITTENS = 3;

        /// <summary>
        /// Each kitten is timed from its own start time, so 5000 ms gives every kitten 5 seconds.
        /// </summary>
        public static double INTERACTION_DURATION_MS = 5000;

        public static int REWARD_PER_INTERACTION = 2;

        public List<double> KittenInteractionStartTimesProxy;

        /// <summary>
        /// Serialized kitten instance IDs, kept index-aligned with the runtime-only lists below.
        /// </summary>
        public List<string> InteractingKittenIDs;

        [NonSerialized]
        public List<DateTime> KittenInteractionStartTimes;
        [NonSerialized]
        private List<KittenInstance> _kittenInstances;
        [NonSerialized]
        private List<KittenBehaviour> _kittenBehaviours;
        [NonSerialized]
        private List<KittenAI> _kittenAIs;
        [NonSerialized]
        private List<KittenAnimator> _kittenAnimators;

        private CollectibleManager _collectibleManager;

        /// <summary>
        /// Passes null for the base's second argument and starts with a single kitten. More kittens
        /// can join later through AddKittenToInteraction.
        /// </summary>
        public KittenInteractionInstance(InteractionManager interactionManager, TimeManager timeManager, FurnitureManager furnitureManager, DataManager dataManager, CollectibleManager collectibleManager, WorldBounds worldBounds, CustomerInstance customer, KittenInstance kitten)
           : base(interactionManager, null, timeManager, furnitureManager, dataManager, worldBounds, customer) {

            List<KittenInstance> kittens = new List<KittenInstance>();
            kittens.Add(kitten);

            SetManagersAndObjects(kittens, collectibleManager);

        }

        /// <summary>
        /// Replaces every list with a new empty one before adding, so calling it again discards
        /// earlier kittens' entries. Kittens beyond MAX_KITTENS are dropped with a warning.
        /// </summary>
        public void SetManagersAndObjects(List<KittenInstance> kittens, CollectibleManager collectibleManager) {
            _collectibleManager = collectibleManager;

            InteractingKittenIDs = new List<string>();
            KittenInteractionStartTimes = new List<DateTime>();
            _kittenInstances = new List<KittenInstance>();
            _kittenBehaviours = new List<KittenBehaviour>();
            _kittenAIs = new List<KittenAI>();
            _kittenAnimators = new List<KittenAnimator>();

            for (int i = 0; i < kittens.Count; i++)
            {
                AddKittenToInteraction(kittens[i]);
            }
        }

        public void AddKittenToInteraction(KittenInstance kitten)
        {
            if (_kittenInstances.Count >= MAX_KITTENS)
            {
                Debug.LogWarning("Cannot add any more kittens to this interaction.");
                return;
            }

            _kittenInstances.Add(kitten);
            InteractingKittenIDs.Add(kitten.InstanceID);

            // Precondition: the kitten's behaviour, AI and animator must be the kitten-specific
            // types, because each as-cast result is used without a null check.
            KittenBehaviour kittenBehaviour = kitten.Behaviour as KittenBehaviour;
            KittenAI kittenAI = kittenBehaviour.AI as KittenAI;
            KittenAnimator kittenAnimator = kittenAI.Animator as KittenAnimator;

            _kittenBehaviours.Add(kittenBehaviour);
            _kittenAIs.Add(kittenAI);
            _kittenAnimators.Add(kittenAnimator);

            kittenAI.InteractionInstance = this;
            KittenInteractionStartTimes.Add(_timeManager.GetTime());
            // StartCoroutine runs the body synchronously up to its first yield, and that body
            // reads the lists by index. All six lists must therefore already hold this kitten's
            // entries.
            _customerBehaviour.StartCoroutine(RunKittenInteraction(kitten));
        }

        public void RemoveKittenFromInteraction(KittenInstance kitten)
        {
            // The same index is removed from all six lists to keep them aligned. For example,
            // removing index 0 of two kittens shifts the other kitten to index 0.
            int idx = _kittenInstances.IndexOf(kitten);
            _kittenInstances.RemoveAt(idx);
            InteractingKittenIDs.RemoveAt(idx);
            _kittenBehaviours.RemoveAt(idx);
            _kittenAIs.RemoveAt(idx);
            _kittenAnimators.RemoveAt(idx);
            KittenInteractionStartTimes.RemoveAt(idx);
            kitten.IsInCustomerInteraction = false;

            // The last kitten out marks the whole interaction concluded, which
            // RunKittenInteraction checks before releasing the customer's sorting order.
            if (_kittenInstances.Count == 0) {
                InteractionHasConcluded = true;
                Debug.LogFormat("Kitten interaction concluded at {0}", _timeManager.GetTime());
            }

            // Update kitten animations.
            foreach (KittenInstance duoKitten in _kittenInstances) {
                UpdateKittenAnimation(duoKitten);
            }
        }

        public IEnumerator RunKittenInteraction(KittenInstance kitten)
        {
            // Entries are copied into locals because removing other kittens later shifts the
            // indices.
            int thisKittenIndex = _kittenInstances.IndexOf(kitten);
            Debug.LogFormat("This kitten index: {0}", thisKittenIndex);
            KittenBehaviour kittenBehaviour = _kittenBehaviours[thisKittenIndex];
            KittenAI kittenAI = _kittenAIs[thisKittenIndex];
            KittenAnimator kittenAnimator = _kittenAnimators[thisKittenIndex];
            DateTime thisInteractionStartTime = KittenInteractionStartTimes[thisKittenIndex];

            kitten.IsInCustomerInteraction = true;

            // Interrupt kittens current state, jump to customer, and play animation.
            kittenAI.FullInterrupt();
            // The reward spawns at the kitten's position before the jump, once per kitten.
            _collectibleManager.CreateCollectible(Currency.Tokens, REWARD_PER_INTERACTION, kittenBehaviour.transform.position, true);
            kittenBehaviour.JumpToPoint(_customerBehaviour.transform.position);
            kittenAI.SetCurrentAction(CatAction.InteractWithCustomer);

            LockCustomerRendererSortingOrder();
            // Kitten sprites are pinned at the customer's order +1 and +2, below the customer's
            // right arm at +3, so the arm draws over the kitten.
            LockKittenRendererSortingOrder(kittenAnimator, _kittenAnimators.IndexOf(kittenAnimator));
            kittenAnimator.SetFaceRight(!_customerAnimator.GetIsFacingRight());

            UpdateCustomerAnimation();
            UpdateKittenAnimation(kitten);

            // Wait until interaction duration is over.
            while (!ShouldInteractionFinish(thisInteractionStartTime))
            {
                yield return 0;
            }

            // Only this kitten is unlocked here. The customer stays locked until the interaction
            // has concluded.
            UnlockKittenRendererSortingOrder(kittenAnimator);
            RemoveKittenFromInteraction(kitten);
            UpdateCustomerAnimation();

            if (InteractionHasConcluded) {
                UnlockCustomerRendererSortingOrder();
            }
        }

        private void UpdateCustomerAnimation()
        {
            // The mode is chosen by count: 1, 2 and 3 kittens select A, B and C, and 0 or any
            // other count selects WaitForKitten.
            switch (_kittenInstances.Count)
            {
                case 1:
                    _customerAnimator.SetMode(AnimationMode.Interacting_Kitten_A);
                    break;
                case 2:
                    _customerAnimator.SetMode(AnimationMode.Interacting_Kitten_B);
                    break;
                case 3:
                    _customerAnimator.SetMode(AnimationMode.Interacting_Kitten_C);
                    break;
                default:
                    _customerAnimator.SetMode(AnimationMode.WaitForKitten);
                    break;
            }
        }

        private void UpdateKittenAnimation(KittenInstance kitten)
        {
            int kittenIndex = _kittenInstances.IndexOf(kitten);

            switch (kittenIndex)
            {
                case 0:
                    break;
                case 1:
                    break;
                case 2:
                    break;
                default:
                    break;
            }
        }

        private void LockCustomerRendererSortingOrder()
        {
            // Stops the animator from recomputing sorting orders, so the values set here persist
            // until the unlock call.
            _customerAnimator.ShouldUpdateRendererSortingOrder = false;

            int orderInLayer = _customerAnimator.BaseRenderer.sortingOrder;
            _customerAnimator.RArmRenderer.sortingOrder = orderInLayer + 3;
        }

        private void LockKittenRendererSortingOrder(KittenAnimator kittenAnimator, int index)
        {
            kittenAnimator.ShouldUpdateRendererSortingOrder = false;

            int customerOrderInLayer = _customerAnimator.BaseRenderer.sortingOrder;
            kittenAnimator.BaseRenderer.sortingOrder = customerOrderInLayer + 1;
            kittenAnimator.HeadRenderer.sortingOrder = customerOrderInLayer + 2;
        }

        private void UnlockKittenRendererSortingOrder(KittenAnimator kittenAnimator)
        {
            kittenAnimator.ShouldUpdateRendererSortingOrder = true;
        }

        private void UnlockCustomerRendererSortingOrder()
        {
            _customerAnimator.ShouldUpdateRendererSortingOrder = true;
        }

        private bool ShouldInteractionFinish(DateTime kittenInteractionStartTime)
        {
            // A kitten that started at time t finishes once the time manager reports t + 5 s or
            // later.
            if (kittenInteractionStartTime + TimeSpan.FromMilliseconds(INTERACTION_DURATION_MS) <= _timeManager.GetTime())
            {
                return true;
            }

            return false;
        }
    }
}
