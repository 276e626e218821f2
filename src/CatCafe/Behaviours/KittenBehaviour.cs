/*
 * Drives a kitten in the scene. The nested factory creates the object, binds it to its
 * KittenInstance, builds its animator and AI, and registers it for startup. The player can then
 * drag the kitten: dragging interrupts its AI, moves it under the pointer, and on release hands it
 * to the first customer it overlaps. ForceEndDrag switches dragging off.
 */
using CatCafe.AI;
using CatCafe.Animators;
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Managers;
using DG.Tweening;
using UnityEngine;
using  Runaway.Extensions;
using Zenject;
using UnityEngine.EventSystems;
using CatCafe.Navigation;

namespace CatCafe.Behaviours
{
    public class KittenBehaviour : CatBehaviour
    {
        private KittenAI.Factory _kittenAiFactory;
        
        /// <summary>
        /// Gates every drag handler. Nothing in this class sets it back to true once ForceEndDrag
        /// clears it.
        /// </summary>
        public bool DragEnabled = true;

        [Inject]
        public void Initialise(KittenAI.Factory kittenAiFactory)
        {
            _kittenAiFactory = kittenAiFactory;
        }
        /// <summary>
        /// The animator is set up and linked to the instance before it is handed to the AI factory.
        /// Startup registration comes last, after the AI and navigation agent are assigned.
        /// </summary>
        public virtual void SetInstance(KittenInstance catInstance)
        {
            ItemInstance = catInstance;

            catInstance.SetBehaviour(this, false);

            _animator = transform.SearchForNamedChild<KittenAnimator>("KittenRenderer", false);
            _animator.SetupAnimator("04");
            _animator.ItemInstance = catInstance;

            AI = _kittenAiFactory.Create(_animator as KittenAnimator, this);
            NavigationAgent = GetComponent<NavigationAgent>();
            _startableManager.RegisterForStartup(this);
            
        }

        protected override void Awake()
        {
            base.Awake();
            // Runs after the base Awake, so this run speed of 1 replaces whatever the base set.
            MovementTypesToSpeeds[MovementType.Run] = 1f;
        }


        public class Factory : Zenject.Factory<KittenBehaviour>
        {
            public KittenBehaviour Create(KittenInstance kittenInstance)
            {
                // base.Create builds the object through the container, so the injected Initialise
                // has already supplied the AI factory before SetInstance uses it.
                var behaviour = base.Create();
                behaviour.SetInstance(kittenInstance);
                return behaviour;
            }
        }

        public override void OnDrag(PointerEventData data) {
            if (DragEnabled) {
                IsDragging = true;
                // On every drag event the pointer position is converted through the main camera,
                // and the kitten jumps to that point.
                Vector3 worldCoord = Camera.main.ScreenToWorldPoint(data.position);
                JumpToPoint(worldCoord);
            }
        }

        public override void OnBeginDrag(PointerEventData data) {
            if (DragEnabled) {
                IsDragging = true;
                ((AI as KittenAI)).FullInterrupt();
            }
        }

        public override void OnEndDrag(PointerEventData data) {
            if (DragEnabled) {
                IsDragging = false;
                CustomerBehaviour customer = null;
                bool isOverlappingCustomer = false;
                // Checks a circle the size of the kitten's own collider radius at its drop
                // position. Only the first collider tagged Customer is used.
                var collidersBeneath = Physics2D.OverlapCircleAll(transform.position, GetComponent<CircleCollider2D>().radius);
                foreach(Collider2D collider in collidersBeneath) {
                    if (collider.CompareTag("Customer")) {
                        customer = collider.GetComponent<CustomerBehaviour>();
                        isOverlappingCustomer = true;
                        break;
                    }
                }
                if (isOverlappingCustomer && customer != null) {
                    CustomerAI customerAI = ((customer.AI as CustomerAI));
                    customerAI.TryStartKittenInteraction(ItemInstance as KittenInstance);
                }
            }
        }

        void OnMouseDown() {
        }


        public void ForceEndDrag()
        {
            DragEnabled = false;
            // The AI is interrupted only when the kitten has no current interaction, so an
            // interaction already under way keeps running.
            if ((AI as CatAI).InteractionInstance == null)
            {
                (AI as CatAI).AIInterrupt();
            }
        }

    }
}
