/*
 * Drives one customer in the scene: it holds the child widgets, the AI and the managers, and turns
 * taps, drags and furniture mode into changes on them. Injection runs Initialise first, which
 * finds children by name and collects the four body renderers. The nested Factory then adds a
 * thought bubble, animator, AI, trait effect, navigation agent and startup registration to each
 * new behaviour. SetupBehaviourWithInstance binds an existing behaviour to another customer,
 * replacing its AI and position. Furniture mode hides the body, its shadow and its colliders while
 * it is on.
 */
using System.Collections.Generic;
using CatCafe.AI;
using CatCafe.Animators;
using CatCafe.Instances;
using CatCafe.Interfaces;
using CatCafe.Managers;
using CatCafe.Navigation;
using Runaway.Extensions;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace CatCafe.Behaviours
{
    public class CustomerBehaviour : BehaviourBase, IGameStartable
    {
        #region Variables
        #region Children
        /// <summary>
        /// Initialise fills LevelRenderer, NameTag, Spotlight, InteractionCollider, CustomerTimer
        /// and BioButton; the Factory fills TraitMatchEffect and ThoughtBubble.
        /// </summary>
        public TraitMatchEffect TraitMatchEffect;
        public CustomerTimer CustomerTimer;
        public CustomerNameRenderer NameTag;
        public SpriteRenderer ValidMatchIcon;
        public CustomerBioButton BioButton;
        public ThoughtBubbleBase ThoughtBubble;
        public LevelRenderer LevelRenderer;
        public GameObject Spotlight;
        #endregion

        #region Managers
        private FurnitureManager _furnitureManager;
        private HintsManager _hintManager;
        private CustomerManager _customerManager;
        private CustomerAI.Factory _customerAIFactory;
        #endregion

        #region State
        public bool PartsAreSetUp = false;
        #endregion

        #region References
        /// <summary>
        /// Only the children named Base, L_Arm, R_Arm and Back, shown and hidden together as the
        /// customer's body.
        /// </summary>
        private List<MeshRenderer> _spineRenderers;
        #endregion

        #region UI Variables
        public CircleCollider2D InteractionCollider;
        #endregion
        #endregion

        /// <summary>
        /// The child names below must match the prefab; the shadow is made last, after the children
        /// are found.
        /// </summary>
        [Inject]
        public void Initialise(FurnitureManager furnitureManager, HintsManager hintManager, CustomerManager customerManager, CustomerAI.Factory customerAIFactory)
        {
            //Grab Managers
            _furnitureManager = furnitureManager;
            _hintManager = hintManager;
            _customerManager = customerManager;
            _customerAIFactory = customerAIFactory;

            //Grab Components
            LevelRenderer = transform.SearchForNamedChild<LevelRenderer>("LevelRenderer");
            NameTag = transform.SearchForNamedChild<CustomerNameRenderer>("NameRenderer");
            Spotlight = transform.SearchForNamedChild("CustomerSpotlight").gameObject;
            _spineRenderers = new List<MeshRenderer>();
            MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer renderer in renderers) {
                // The "Spine GameObject (Customer)" case does nothing, as does any name not
                // listed, so only the four named parts are collected.
                switch (renderer.gameObject.name) {
                    case "Spine GameObject (Customer)": {
                            break;
                        }
                    case "Base":
                    case "L_Arm":
                    case "R_Arm":
                    case "Back": {
                            _spineRenderers.Add(renderer);
                            break;
                        }
                }
            }
            InteractionCollider = transform.SearchForNamedChild<CircleCollider2D>("InteractionRadius");
            CustomerTimer = transform.SearchForNamedChild<CustomerTimer>("InteractionTimer");
            // A nested path: the info icon sits under the name renderer.
            BioButton = transform.SearchForNamedChild<CustomerBioButton>("NameRenderer/InfoIcon");

            GenerateShadow();
        }

        public void GameStarted()
        {
            
        }

        public override void OnTapStart(PointerEventData data)
        {
            (AI as CustomerAI).HandleBehaviourTap();
        }

        public override void OnDrag(PointerEventData data)
        {
            // Drags are not handled by the customer; the same event data is passed to
            // SwitchInputToCameraPanner.
            SwitchInputToCameraPanner(data);
        }

        #region UI Methods
        public void StartInteraction()
        {
            // Starting an interaction hides the level renderer and does nothing else.
            SetDisplayLevelRenderer(false);
        }
        
        public void SetGlowActive(bool active)
        {
            Spotlight.SetActive(active);
        }

        public void SetDisplayLevelRenderer(bool show)
        {
            if (show) {
                LevelRenderer.TryShow();
            }
            else {
                LevelRenderer.Hide();
            }
        }

        public void SetSpineRenderersActive(bool active)
        {
            foreach (MeshRenderer renderer in _spineRenderers) {
                renderer.enabled = active;
            }
        }

        /// <summary>
        /// The hint manager owns a single tap hint; turning it on here moves that object under this
        /// customer, so it leaves any customer that held it before.
        /// </summary>
        public void SetTapHintTextActive(bool active)
        {
            if (active)
            {
                _hintManager.TapHint.transform.SetParent(transform);
                // Puts the hint 0.2 units below the customer's origin in local space, so it
                // follows the customer.
                Vector2 offset = new Vector2(0f, -0.2f);
                _hintManager.TapHint.transform.localPosition = offset;
                _hintManager.TapHint.TryShow();
            }
            else
            {
                // The parent is reset before hiding, so the shared hint is no longer tied to this
                // customer's transform.
                _hintManager.TapHint.ResetParent();
                _hintManager.TapHint.Hide();
            }
        }

        public void SetInteractionTime(System.DateTime expiryTime)
        {
            // The timer component is enabled first, then its countdown is restarted.
            CustomerTimer.enabled = true;
            CustomerTimer.SetInteractionTime(expiryTime);
        }

        public override void HandleFurnitureModeSet(bool furnitureModeSet)
        {
            // Hides the body and colliders while furniture mode is on and restores them when it is
            // cleared.
            SetRenderersActive(!furnitureModeSet);
            SetCollidersActive(!furnitureModeSet);
    
            _hintManager.TapHint.HandleFurnitureModeSet(furnitureModeSet);
        }

        /// <summary>
        /// Same loop as SetSpineRenderersActive, but the shadow also follows, so this is the call
        /// that hides the whole visible customer.
        /// </summary>
        public override void SetRenderersActive(bool active) {
            foreach (MeshRenderer renderer in _spineRenderers) {
                renderer.enabled = active;
            }
            SetShadowVisible(active);
        }

        public override void SetCollidersActive(bool active)
        {
		    base.SetCollidersActive(active);
        }

        public void RefreshNavigationStatusForCustomer()
        {
            RefreshNavigation();
        }
        #endregion

        public override void OnDestroy()
        {
            // The base runs first, then the AI is unsubscribed; AI must already be set, which the
            // Factory does.
            base.OnDestroy();
            
            AI.Unsubscribe();

            // Unloading unused assets, clearing the Spine atlas cache and forcing a collection all
            // run on every customer destroy, so destroying several customers repeats the whole
            // cleanup each time.
            Resources.UnloadUnusedAssets();
            Spine.Unity.Modules.AttachmentTools.AtlasUtilities.ClearCache();
            System.GC.Collect();
        }

        public void RefreshWidgetStatus()
        {
            // ItemInstance must be a CustomerInstance; any other type becomes null here and the
            // next line throws.
            CustomerInstance customer = ItemInstance as CustomerInstance;

            // Nothing is refreshed until the customer's random instance has been generated.
            if (!customer.HasRandomInstanceGenerated) return;

            //Set level renderer
            LevelRenderer.SetLevel(customer.DesiredLevel);
            // VIP customers keep their level set but have the level widget disabled.
            if(customer.IsVIPInstance) LevelRenderer.SetWidgetDisabled(true);
            
            //Set text description
            NameTag.SetToVIPTag(_customerManager.VIPCustomerShouldAppearAsVIP(ItemInstance as CustomerInstance));
            // The level renderer and name tag are both left hidden after a refresh; other calls
            // show them later.
            SetDisplayLevelRenderer(false);
            string name = _customerManager.GetCustomerName(customer);
            
            NameTag.SetText(name);
            NameTag.SetWidgetActive(false);

            // Renderers follow the current furniture mode, so a refresh during furniture mode does
            // not reveal the customer.
            SetRenderersActive(!_furnitureManager.IsFurnitureModeActive());
            // The interaction collider is switched off on every refresh.
            InteractionCollider.enabled = false;
        }

        public CustomerBehaviour SetupBehaviourWithInstance(CustomerInstance customerInstance, bool instant = false)
        {
            CustomerAnimator customerAnimator = GetComponentInChildren<CustomerAnimator>();

            // Assigned first because RefreshWidgetStatus at the end reads ItemInstance.
            ItemInstance = customerInstance;
            customerInstance.SetBehaviour(this, false);

            customerAnimator.ApplyCustomerInstanceToAnimator(customerInstance, instant);
            BioButton.SetCustomerInstance(customerInstance);

            // The old AI is unsubscribed before it is replaced, so it stops reacting once the new
            // one takes over.
            if (AI != null) AI.Unsubscribe();
            AI = _customerAIFactory.Create();
            (AI as CustomerAI).Setup(this, customerAnimator);

            // Position comes from the instance's stored coordinates, with z at 0.
            transform.position = new Vector2(customerInstance.PositionX, customerInstance.PositionY);

            RefreshWidgetStatus();

            return this;
        }
        
        #region Factory
        /// <summary>
        /// Builds new customers through the container, then attaches everything Initialise cannot
        /// find by itself.
        /// </summary>
        public class Factory : Factory<CustomerBehaviour>
        {
            private DataManager _dataManager;
            private PartLookupManager _partLookupManager;
            private WorldManager _worldManager;
            private FurnitureManager _furnitureManager;
            private CustomerNameManager _customerNameManager;
            private ThoughtBubbleManager _thoughtBubbleManager;
            private CustomerManager _customerManager;
            private CustomerAI.Factory _customerAIFactory;
            private StartableManager _startableManager;
            private CoroutineRunner _coroutineRunner;
            private ResourceManager _resourceManager;

            [Inject]
            public void Initialise(DataManager dataManager, PartLookupManager partLookupManager,
                WorldManager worldManager, FurnitureManager furnitureManager, CustomerNameManager customerNameManager,
                ThoughtBubbleManager thoughtBubbleManager, CustomerManager customerManager, CustomerAI.Factory customerAIFactory,
                StartableManager startableManager, CoroutineRunner coroutineRunner, ResourceManager resourceManager)
            {
                _dataManager = dataManager;
                _partLookupManager = partLookupManager;
                _worldManager = worldManager;
                _furnitureManager = furnitureManager;
                _customerNameManager = customerNameManager;
                _thoughtBubbleManager = thoughtBubbleManager;
                _customerManager = customerManager;
                _customerAIFactory = customerAIFactory;
                _startableManager = startableManager;
                _coroutineRunner = coroutineRunner;
                _resourceManager = resourceManager;
            }

            public CustomerBehaviour Create(CustomerInstance customerInstance, bool instant)
            {
                // BioButton, used further down, is the one Initialise found, so injection must
                // have run on the new behaviour by this point.
                CustomerBehaviour behaviour = base.Create();
                customerInstance.SetBehaviour(behaviour, false);
                
                //It seemed more sensible to do this in the Factory than on the CustomerBehaviour side
                ThoughtBubbleBase thoughtBubble;
                // VIP customers get a VIP bubble; all others get an empty one.
                if (_customerManager.VIPCustomerShouldAppearAsVIP(customerInstance))
                {
                    thoughtBubble = _thoughtBubbleManager.CreateVIPThoughtBubble(behaviour);
                }
                else
                {
                    thoughtBubble = _thoughtBubbleManager.CreateEmptyThoughtBubble(behaviour);
                }
                // Both offsets share x 0.3, with the bubble 1.5 units above the bone point (2.85
                // minus 1.35).
                thoughtBubble.BubbleOffset = new Vector2(0.3f, 2.85f);
                thoughtBubble.BoneOffset = new Vector2(0.3f, 1.35f);
                thoughtBubble.SetFocus(false);
                behaviour.ThoughtBubble = thoughtBubble;
                
                CustomerAnimator customerAnimator = behaviour.transform.SearchForNamedChild<CustomerAnimator>("CustomerRenderer");
                // The animator is set up and given its managers before the instance is applied,
                // because applying the instance uses them.
                customerAnimator.SetupAnimator();
                customerAnimator.SetupManagers(_dataManager, _partLookupManager, _worldManager, _customerNameManager, _coroutineRunner, _customerManager, _resourceManager);
                customerAnimator.ApplyCustomerInstanceToAnimator(customerInstance, instant);

                CustomerAI ai = _customerAIFactory.Create();
                behaviour.AI = ai;
                // The AI is assigned before Setup, so the behaviour already points at it during
                // setup.
                ai.Setup(behaviour, customerAnimator);

                TraitMatchEffect traitMatchEffect = behaviour.transform.SearchForNamedChild<TraitMatchEffect>("Spine GameObject (Effect)");
                behaviour.TraitMatchEffect = traitMatchEffect;
                traitMatchEffect.SetupAnimator();

                // From here on, each created bubble reacts to furniture mode changes.
                _furnitureManager.OnFurnitureModeSet += behaviour.ThoughtBubble.HandleFurnitureModeSet;

                behaviour.NavigationAgent = behaviour.GetComponent<NavigationAgent>();

                behaviour.BioButton.SetCustomerInstance(customerInstance);

                // Registered as an IGameStartable; GameStarted in this class has an empty body.
                _startableManager.RegisterForStartup(behaviour);

                return behaviour;
            }
        }
        #endregion
    }
}
