/*
 * Runs a kitten's decisions and hands the kitten over while a customer holds it. The Factory
 * creates the AI and then calls SetupKitten, which links it to the kitten's animator and behaviour
 * and subscribes to furniture-mode and snapshot-mode events that Unsubscribe later removes. Each
 * tick first checks whether the customer interaction has let the kitten go, then runs the base
 * tick. The next action is Disabled while the kitten is dragged, Wait when it is tired, and
 * otherwise MoveToPoint if a random point is found.
 */
using CatCafe.Animators;
using CatCafe.Behaviours;
using CatCafe.Enums;
using CatCafe.Instances;

namespace CatCafe.AI
{
    /// <summary>
    /// A kitten is a cat without traits or minigames: it wanders and rests, and while a customer
    /// holds it the KittenInteractionInstance moves and animates it.
    /// </summary>
    public class KittenAI : CatAI
    {
        private KittenInstance _kittenInstance;

        private void SetupKitten(KittenAnimator animator, KittenBehaviour behaviour)
        {
            Behaviour = behaviour;
            Animator = animator;
            _catBehaviour = behaviour;
            // The cast throws if the behaviour's item is not a KittenInstance; Tick reads this
            // instance's interaction flag.
            _kittenInstance = (KittenInstance)behaviour.ItemInstance;

            _furnitureManager.OnFurnitureModeSet += HandleFurnitureModeSet;
            _snapshotModeManager.OnSnapshotModeEntered += Behaviour.HandleSnapshotModeEntered;
            _snapshotModeManager.OnSnapshotModeExited += Behaviour.HandleSnapshotModeExited;
            // Applies the current furniture mode at once, because the new subscription only hears
            // later changes.
            HandleFurnitureModeSet(_furnitureManager.IsFurnitureModeActive());
        }

        public override void Tick(float deltaTime)
        {
            // Once the interaction lets the kitten go, it is free to decide again.
            if (_currentAction == CatAction.InteractWithCustomer && !_kittenInstance.IsInCustomerInteraction)
            {
                InteractionInstance = null;
                _currentAction = CatAction.Unsure;
            }

            base.Tick(deltaTime);
        }

        public override void DetermineNextAction()
        {
            if (_catBehaviour.IsDragging)
            {
                SetCurrentAction(CatAction.Disabled);
            }
            else if (_isTired)
            {
                SetCurrentAction(CatAction.Wait);
            }
            else if (FindRandomValidPoint())
            {
                // When no point is found, no action is set and the current one stays.
                SetCurrentAction(CatAction.MoveToPoint);
            }
        }

        /// <summary>
        /// Interacting with a customer runs no routine here, because the kitten interaction drives
        /// the kitten itself.
        /// </summary>
        public override void SetCurrentAction(CatAction action)
        {
            if (action != CatAction.InteractWithCustomer)
            {
                base.SetCurrentAction(action);
                return;
            }

            // Stops the previous action's routine so it cannot move the kitten while the
            // interaction drives it.
            if (_currentRunningCoroutine != null)
            {
                Behaviour.StopCoroutine(_currentRunningCoroutine);
            }
            _currentAction = action;
        }

        public override void SetMinigamesEnabled(bool enabled)
        {
        }

        public override void Unsubscribe()
        {
            _furnitureManager.OnFurnitureModeSet -= HandleFurnitureModeSet;
            _snapshotModeManager.OnSnapshotModeEntered -= Behaviour.HandleSnapshotModeEntered;
            // These must match the handlers added in SetupKitten. Behaviour must still be set
            // here, which Release ensures by calling this before clearing it.
            _snapshotModeManager.OnSnapshotModeExited -= Behaviour.HandleSnapshotModeExited;
        }

        public class Factory : Zenject.Factory<KittenAI>
        {
            public KittenAI Create(KittenAnimator animator, KittenBehaviour behaviour)
            {
                KittenAI ai = base.Create();
                ai.SetupKitten(animator, behaviour);
                return ai;
            }
        }
    }
}
