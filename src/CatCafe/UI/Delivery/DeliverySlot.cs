/*
 * Drives one delivery card in the delivery UI: it shows the delivery's state, animates the card
 * and turns taps into delivery actions. Zenject injects the managers, Awake resolves every child
 * object by name, and then one of four view methods switches children on or off for the current
 * state: not started, counting down, instant-open or ready to collect. HandleInput routes a tap
 * according to which card face is showing and the DeliveryInstance flags. Update refreshes the
 * countdown and the hurry cost every frame while the timer runs. Flips, basket shaking and the
 * hurry-confirm timer all run as coroutines on this component, so any StopAllCoroutines call
 * cancels all of them together.
 */
using System;
using System.Collections;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Managers;
using DG.Tweening;
using Runaway.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

using CatCafe.Localization;
using CatCafe.UI.Effects;

namespace CatCafe.UI.Delivery
{
    public class DeliverySlot : MonoBehaviour
    {
        /// <summary>
        /// The delivery this card shows. Factory.Create sets it, and CollectDelivery sets it to
        /// null after a claim, which is why Update checks for null before reading it.
        /// </summary>
        public DeliveryInstance DeliveryInstance;
        /// <summary>
        /// Computed on every read by asking the container for this slot's position. The empty
        /// setter means any assignment is ignored.
        /// </summary>
        public int SlotIndex
        {
            get
            {
                return deliveryContainer_.GetIndexOfDeliverySlot(this);
            }
            private set{}
        }

        private ItemSelectionScrollViewManager itemSelectionScrollViewManager_;
        private ResourceManager resourceManager_;
        private LocalizationManager localizationManager_;
        private ModalDialogueManager modalDialogueManager_;
        private DeliveryContainer deliveryContainer_;
        private DataManager dataManager_;
        private IGEventManager igEventManager_;

        private DeliveryContentsInfo.Factory deliveryContentsInfoFactory_;
        private DeliveryContentsInfo contentsInfo_;
        public float CardFlipTime = 1f;

        private bool stopUpdating = false;

        /// <summary>
        /// Zenject injection method; it only stores the dependencies for the view, input and timer
        /// methods below.
        /// </summary>
        [Inject]
        void Initialise(DeliveryManager deliveryManager, ItemSelectionScrollViewManager itemSelectionScrollViewManager, InventoryManager inventoyrManager, WorldManager worldManager, 
        ResourceManager resourceManager, LocalizationManager localizationManager, ModalDialogueManager modalDialogueManager, DeliveryContainer deliveryContainer, FloatyTextBehaviour.Factory floatyTextFactory,DataManager dataManager, IGEventManager igEventManager, 
        DeliveryContentsInfo.Factory deliveryContentsInfoFactory)
        {
            deliveryManager_ = deliveryManager;
            itemSelectionScrollViewManager_ = itemSelectionScrollViewManager;
            inventoryManager_ = inventoyrManager;
            worldManager_ = worldManager;
            resourceManager_ = resourceManager;
            localizationManager_ = localizationManager;
            modalDialogueManager_ = modalDialogueManager;
            deliveryContainer_ = deliveryContainer;
            floatyTextFactory_ = floatyTextFactory;
            dataManager_ = dataManager;
            igEventManager_ = igEventManager;
            deliveryContentsInfoFactory_ = deliveryContentsInfoFactory;
        }

        private void Awake()
        {
            FindAllFields();
        }

        /// <summary>
        /// Each lookup searches under an object found by an earlier lookup, for example
        /// deliveryTimer_ under deliveryAvailable_. Every name and path here must therefore match
        /// the prefab hierarchy, or the later lookups that depend on it fail as well.
        /// </summary>
        private void FindAllFields()
        {
            deliveryAvailable_ = transform.SearchForNamedChild("DeliveryAvailable").gameObject;
            deliveryTimer_ = deliveryAvailable_.transform.SearchForNamedChild("DeliveryTimer");
            deliveryTimeText_ = deliveryTimer_.transform.SearchForNamedChild<Text>("DeliveryTimer");
            localizedDeliveryTime_ = deliveryTimeText_.GetComponent<LocalizedText>();

            deliveryRoot_ = deliveryAvailable_.transform.SearchForNamedChild("DeliveryRoot").gameObject;
            deliveryImage_ = deliveryRoot_.transform.SearchForNamedChild<Image>("DeliveryImage");
            ropeForCard_ = deliveryRoot_.transform.SearchForNamedChild("RopeForCard").gameObject;
            deliveryInfo_ = deliveryRoot_.transform.SearchForNamedChild("DeliveryInfo").gameObject;
            basketRarityText_ = deliveryInfo_.transform.SearchForNamedChild<Text>("BasketDescription");
            localizedBasketRarity_ = basketRarityText_.GetComponent<LocalizedText>();

            basketCardImage_ = deliveryInfo_.transform.SearchForNamedChild<Image>("Basket");
            onItsWayText_ = deliveryInfo_.transform.SearchForNamedChild<Text>("OnItsWayText");
            hurryRoot_ = deliveryInfo_.transform.SearchForNamedChild("HurryButton").gameObject;
            hurryButton_ = hurryRoot_.transform.SearchForNamedChild("Button").gameObject;
            hurryButtonText_ = hurryRoot_.transform.SearchForNamedChild<Text>("CostHC");

            moreInfo_ = deliveryRoot_.transform.SearchForNamedChild("MoreInfo").gameObject;
            StartButtonGO = moreInfo_.transform.SearchForNamedChild("StartDeliveryButton").gameObject;
            StartButton = moreInfo_.transform.SearchForNamedChild<DeliveryStartButton>("StartDeliveryButton/Button");

            
            basketArrived_ = deliveryAvailable_.transform.SearchForNamedChild<Image>("BasketArrived");
            basketParticles_ = basketArrived_.transform.SearchForNamedChild<ParticleSystem>("BasketShakeParticles");

            tapToCollect_ = deliveryAvailable_.transform.SearchForNamedChild<Text>("TapToCollect");
            arrivesInText_ = deliveryAvailable_.transform.SearchForNamedChild<Text>("ArrivesIn");
            deliveryCountingTimeText_ = deliveryAvailable_.transform.SearchForNamedChild<Text>("DeliveryCountingTimer");

            deliveryArrivedIcon1_ = deliveryAvailable_.transform.SearchForNamedChild("BasketArrived1").gameObject;
            deliveryArrivedIcon2_ = deliveryAvailable_.transform.SearchForNamedChild("BasketArrived2").gameObject;

            tapToStartText_ = deliveryAvailable_.transform.SearchForNamedChild<Text>("TapToConfirm");
            localizedTapToStart_ = tapToStartText_.GetComponent<LocalizedText>();

            instantOpenHolder_ = moreInfo_.transform.SearchForNamedChild("OpenEarlyDeliveryButton").gameObject;
            instantOpenCostText_ = instantOpenHolder_.transform.SearchForNamedChild<Text>("LayoutHolder/CostHolder/Cost");

            // Gives the start button a reference to this card so its clicks can reach this slot.
            StartButton.SetDeliverySlot(this);
        }

        public void SetToCountingDownView()
        {
            // The flip back to the delivery face is started only when both this object and the
            // container are active, because Unity cannot start a coroutine on an inactive
            // GameObject. The visibility changes below still run in every case.
            if (gameObject.activeSelf && deliveryContainer_.gameObject.activeSelf)
            {

                StartCoroutine(FlipCard(false));
            }

            basketArrived_.gameObject.SetActive(false);
            deliveryImage_.gameObject.SetActive(true);
            ropeForCard_.SetActive(true);
            deliveryTimeText_.color = TimerColour;
            deliveryTimeText_.text = deliveryManager_.GetReadableTimeRemainingStringForDelivery(DeliveryInstance);
            deliveryTimer_.gameObject.SetActive(false);
            tapToStartText_.gameObject.SetActive(false);
            tapToCollect_.gameObject.SetActive(false);
            arrivesInText_.gameObject.SetActive(true);
            deliveryCountingTimeText_.gameObject.SetActive(true);

            // The hurry button only appears from player level 3 (HURRY_LEVEL_REQ). Below that
            // level the on-its-way text takes its place, and the button is given this slot so its
            // clicks can reach TryToHurryDelivery.
            if(inventoryManager_.GetPlayerLevel() >= HURRY_LEVEL_REQ)
            {
                hurryButton_.GetComponent<DeliverySlotButton>().SetDeliverySlot(this);
                hurryRoot_.SetActive(true);
                onItsWayText_.gameObject.SetActive(false);
            }
            else{
                onItsWayText_.gameObject.SetActive(true);
                hurryRoot_.SetActive(false);
            }

            basketRarityText_.gameObject.SetActive(false);
            StartButtonGO.SetActive(false);
            instantOpenHolder_.SetActive(false);
        }

        public void SetToOpenableView()
        {
            // Stopping all coroutines first keeps an earlier flip or shake loop from running
            // alongside the new shake. ShakeBasket never ends by itself, so it runs until the next
            // StopAllCoroutines call or until the object is disabled.
            if (deliveryContainer_.gameObject.activeSelf)
            {
                StopAllCoroutines();
                StartCoroutine(ShakeBasket());
            }

            basketArrived_.gameObject.SetActive(true);
            deliveryImage_.gameObject.SetActive(false);
            ropeForCard_.SetActive(false);
            deliveryTimer_.gameObject.SetActive(false);
            tapToStartText_.gameObject.SetActive(false);
            tapToCollect_.gameObject.SetActive(true);
            arrivesInText_.gameObject.SetActive(false);
            deliveryCountingTimeText_.gameObject.SetActive(false);
            hurryRoot_.SetActive(false);
            onItsWayText_.gameObject.SetActive(false);
            basketRarityText_.gameObject.SetActive(false);
            StartButtonGO.SetActive(false);
            instantOpenHolder_.SetActive(false);
            localizedDeliveryTime_.SetKeyAndUpdate("DELIVERY_TAP_COLLECT");
        }

        /// <summary>
        /// Shows the card with the timer in NormalColour and the start button hidden.
        /// ShowStartButtonWithOpenAndCost then decides whether the instant-open button and its cost
        /// appear.
        /// </summary>
        public void SetToInstantOpenView()
        {
            basketArrived_.gameObject.SetActive(false);
            deliveryImage_.gameObject.SetActive(true);
            ropeForCard_.SetActive(true);
            deliveryTimer_.gameObject.SetActive(true);
            deliveryTimeText_.color = NormalColour;
            tapToStartText_.gameObject.SetActive(false);
            tapToCollect_.gameObject.SetActive(false);
            arrivesInText_.gameObject.SetActive(false);
            deliveryCountingTimeText_.gameObject.SetActive(false);
            hurryRoot_.SetActive(false);
            onItsWayText_.gameObject.SetActive(false);
            basketRarityText_.gameObject.SetActive(true);
            StartButtonGO.SetActive(false);

            ShowStartButtonWithOpenAndCost();
        }

        /// <summary>
        /// The not-yet-started state: a tap-to-start prompt, the start button and the delivery's
        /// total time rather than the time remaining.
        /// </summary>
        public void SetToDefaultView()
        {
            if (gameObject.activeSelf && deliveryContainer_.gameObject.activeSelf)
            {
                StartCoroutine(FlipCard(false));
            }

            tapToCollect_.gameObject.SetActive(false);
            tapToStartText_.gameObject.SetActive(true);
            localizedTapToStart_.SetKeyAndUpdate("DELIVERY_TAP_START");
            basketArrived_.gameObject.SetActive(false);
            deliveryImage_.gameObject.SetActive(true);
            ropeForCard_.SetActive(true);
            deliveryTimer_.gameObject.SetActive(true);
            deliveryTimeText_.color = TimerColour;
            arrivesInText_.gameObject.SetActive(false);
            hurryRoot_.SetActive(false);
            onItsWayText_.gameObject.SetActive(false);
            basketRarityText_.gameObject.SetActive(true);

            StartButtonGO.SetActive(true);
            instantOpenHolder_.SetActive(false);
            string totalTime = deliveryManager_.GetTotalTimeForDelivery(DeliveryInstance);
            deliveryTimeText_.text = totalTime;
        }

        /// <summary>
        /// Each cycle plays the particles unless rewards are on screen. It then rocks the basket
        /// ±3° on Z three times and back to 0°, which is seven tweens of 0.25 s each, 1.75 s in
        /// all. After that it waits a random 3 to 6 whole seconds, because the integer Random.Range
        /// excludes its upper bound of 7.
        /// </summary>
        private IEnumerator ShakeBasket()
        {
            float speed = 0.25f;
            Vector3 roataionAmount = new Vector3(0, 0, 3);

            while (true)
            {
                if (!itemSelectionScrollViewManager_.RewardsAreDisplaying())
                {
                    basketParticles_.Play();
                }

                yield return basketArrived_.transform.DORotate(roataionAmount, speed).SetEase(Ease.InOutSine).WaitForCompletion();
                yield return basketArrived_.transform.DORotate(-roataionAmount, speed).SetEase(Ease.InOutSine).WaitForCompletion();
                yield return basketArrived_.transform.DORotate(roataionAmount, speed).SetEase(Ease.InOutSine).WaitForCompletion();
                yield return basketArrived_.transform.DORotate(-roataionAmount, speed).SetEase(Ease.InOutSine).WaitForCompletion();
                yield return basketArrived_.transform.DORotate(roataionAmount, speed).SetEase(Ease.InOutSine).WaitForCompletion();
                yield return basketArrived_.transform.DORotate(-roataionAmount, speed).SetEase(Ease.InOutSine).WaitForCompletion();
                yield return basketArrived_.transform.DORotate(Vector3.zero, speed).SetEase(Ease.InOutSine).WaitForCompletion();

                yield return new WaitForSeconds(UnityEngine.Random.Range(3, 7));
            }
        }

        /// <summary>
        /// Turns the object edge-on (−90° on Y) in 0.2 s and back to 0° in another 0.2 s, 0.4 s in
        /// total. The sequence is returned so the caller can swap faces at the halfway point.
        /// </summary>
        private Sequence RunFlipSequence(GameObject go)
        {
            Sequence mainSequence = DOTween.Sequence();
            mainSequence.Append(go.transform.DOLocalRotate(new Vector3(0, -90, 0), .2f).SetEase(Ease.InSine));
            mainSequence.Append(go.transform.DOLocalRotate(new Vector3(0, 0, 0), .2f).SetEase(Ease.OutSine));

            return mainSequence;
        }

        /// <summary>
        /// flipToInfo true shows the moreInfo_ face and false shows the deliveryInfo_ face. DOKill
        /// first stops any tweens targeting the delivery image.
        /// </summary>
        public IEnumerator FlipCard(bool flipToInfo)
        {
            deliveryImage_.DOKill();

            if (!flipToInfo)
            {
                // When flipping back while the info face is already hidden, the faces are set
                // without an animation, so no needless flip plays.
                if (moreInfo_.activeSelf)
                {
                    Sequence mainSequence = RunFlipSequence(deliveryRoot_);

                    // Waits until 0.2 s, when the card is edge-on and cannot be seen, so the face
                    // swap is hidden. It then waits for the second half of the rotation.
                    yield return mainSequence.WaitForPosition(0.2f);

                    moreInfo_.SetActive(flipToInfo);
                    deliveryInfo_.SetActive(!flipToInfo);

                    yield return mainSequence.WaitForCompletion();
                }
                else{
                    moreInfo_.SetActive(flipToInfo);
                    deliveryInfo_.SetActive(!flipToInfo);
                }

            }
            else
            {
                Sequence mainSequence = RunFlipSequence(deliveryRoot_);

                yield return mainSequence.WaitForPosition(0.2f);

                moreInfo_.SetActive(flipToInfo);
                deliveryInfo_.SetActive(!flipToInfo);

                yield return mainSequence.WaitForCompletion();
            }
        }

        /// <summary>
        /// Timer text shows the remaining time while counting down and the total time when the
        /// delivery is neither counting down nor openable; otherwise it is left as it is. The
        /// contents panel is created on the first call and refilled for the current DeliveryID on
        /// later calls.
        /// </summary>
        public void RefreshSlotCard()
        {
            if (DeliveryInstance.TimerIsCountingDown)
            {
                deliveryTimeText_.text = deliveryManager_.GetReadableTimeRemainingStringForDelivery(DeliveryInstance);
            }
            else
            {
                if (!DeliveryInstance.IsOpenable)
                {
                    deliveryTimeText_.text = deliveryManager_.GetTotalTimeForDelivery(DeliveryInstance);
                }
            }

            if (contentsInfo_ == null)
            {
                contentsInfo_ = deliveryContentsInfoFactory_.Create(DeliveryInstance.DeliveryID);
                // Passing false keeps the panel's local layout instead of its world position. Z is
                // reset to 0 and the panel is anchored 15 units up inside moreInfo_.
                contentsInfo_.transform.SetParent(moreInfo_.transform, false);
                contentsInfo_.SetTextColor(ColourReference.GetColour(ColourEnum.BrownColourText));
                Vector3 pos = contentsInfo_.transform.localPosition;
                pos.z = 0;
                contentsInfo_.transform.localPosition = pos;
                RectTransform rTransform = contentsInfo_.transform as RectTransform;
                rTransform.anchoredPosition = Vector2.up * 15;
            }
            else
            {
                contentsInfo_.SetDeliverySlotFieldsForDeliveryID(DeliveryInstance.DeliveryID);
            }

            // Element 1 of the rarity's sprite array is used for both the basket card and the
            // arrived basket, so the array must hold at least two sprites.
            Sprite cardSprite = resourceManager_.GetFrontAndBackSpritesFromBasketRarity(DeliveryInstance.DeliveryItemData.Rarity)[1];

            basketCardImage_.sprite = cardSprite;
            basketArrived_.sprite = cardSprite;

            localizedBasketRarity_.SetKeyAndUpdate(resourceManager_.GetLocalizationKeyFromBasketRarity(DeliveryInstance.DeliveryItemData.Rarity));
        }

        /// <summary>
        /// The cost is the delivery's full time in minutes divided by HurryValueInMinsOf1HC,
        /// rounded up. For example, 3600 s is 60 min, and 60 / 10 = 6. Unlike the hurry cost there
        /// is no minimum of 1, so a zero time shows 0. Items[0] must exist in the config.
        /// </summary>
        private void ShowStartButtonWithOpenAndCost()
        {
            instantOpenHolder_.SetActive(false);

            if (inventoryManager_.GetPlayerLevel() >= HURRY_LEVEL_REQ)
            {
                instantOpenHolder_.SetActive(true);
                TimeSpan t = TimeSpan.FromSeconds(DeliveryInstance.DeliveryItemData.Time);
                int cost = Mathf.CeilToInt((float)t.TotalMinutes / dataManager_.MiscConfigDB.Items[0].HurryValueInMinsOf1HC);
                instantOpenCostText_.text = cost.ToString("n0");
            }
        }

        /// <summary>
        /// Player level needed for both the hurry button and the instant-open cost.
        /// </summary>
        private float HURRY_LEVEL_REQ = 3f;

        // input
        public void HandleInput()
        {
            // The checks run in a set order. While the info face is showing, a tap always starts
            // the countdown, whatever state the delivery is in. Otherwise a tap collects an
            // openable delivery, hurries a counting one, or else shows the info face directly,
            // with no flip animation.
            if (moreInfo_.activeSelf)
            {
                StartDeliveryCountdown();
            }
            else if (DeliveryInstance.IsOpenable)
            {
                CollectDelivery();
            }
            else if (DeliveryInstance.TimerIsCountingDown)
            {
                TryToHurryDelivery();
            }
            else
            {
                moreInfo_.SetActive(true);
            }
        }

        /// <summary>
        /// Needs two taps. The first sets hurryConfirm and shows a tooltip 0.5 units above the
        /// button for 2.5 s, and the same 2.5 s timer then clears the flag. Only a second tap
        /// inside that window charges currency.
        /// </summary>
        public void TryToHurryDelivery()
        {
            if (hurryConfirm)
            {
                hurryConfirm = false;

                if (hurryConfirmFloatyText_ != null)
                {
                    Destroy(hurryConfirmFloatyText_.gameObject);
                }

                // The cost uses the time remaining, rounded up per HurryValueInMinsOf1HC minutes,
                // with a minimum of 1. For example, 25 min with a value of 10 gives 2.5, which
                // rounds up to 3. RunDeliveryTimer uses the same formula, so the label matches the
                // charge.
                TimeSpan t = TimeSpan.FromSeconds(deliveryManager_.GetTotalSecondsRemainingForDelivery(DeliveryInstance));
                int cost = Mathf.CeilToInt((float)t.TotalMinutes / dataManager_.MiscConfigDB.Items[0].HurryValueInMinsOf1HC);
                cost = Mathf.Max(1, cost);
                // The balance is read from the world manager's inventory but deducted through the
                // inventory manager. If the balance is too low, nothing is charged and a purchase
                // prompt opens. The confirm flag has already been cleared, so the next tap starts
                // a new confirmation.
                if (worldManager_.GetInventory().HC >= cost)
                {
                    inventoryManager_.ModifyCurrency(Currency.HC, -cost);

                    deliveryManager_.SpeedUpDelivery(DeliveryInstance);
                }
                else
                {
                    modalDialogueManager_.CreatePurchaseMoreCurrencyPrompt(Currency.HC);
                }
            }
            else
            {
                hurryConfirm = true;
                float duration = 2.5f;

                hurryConfirmFloatyText_ = floatyTextFactory_.Create("TOOLTIP_TAP_CONFIRM", (Vector2)(hurryButton_.transform.position + new Vector3(0f, 0.5f, 0)), duration, null, true);

                StartCoroutine(WaitToRevertHurryStatus(duration));
            }
        }

        /// <summary>
        /// Clears the flag after the given time even if a second tap already used it.
        /// StopAllCoroutines in ToggleMoreInfo or SetToOpenableView cancels this wait.
        /// </summary>
        private IEnumerator WaitToRevertHurryStatus(float duration)
        {
            yield return new WaitForSeconds(duration);

            hurryConfirm = false;
        }

        /// <summary>
        /// Cancels any pending hurry confirmation and informs the container. It then stops running
        /// coroutines so a shake or an earlier flip cannot clash with the new flip, which goes to
        /// the face opposite the current one.
        /// </summary>
        public void ToggleMoreInfo()
        {
            hurryConfirm = false;
            deliveryContainer_.OnCardActivelyFlipped(this);
            StopAllCoroutines();
            StartCoroutine(FlipCard(!moreInfo_.activeSelf));
        }

        public void CollectDelivery()
        {
            // Only claims a delivery that is openable and not counting down. Clearing
            // DeliveryInstance afterwards stops Update from reading the claimed delivery.
            if (DeliveryInstance.IsOpenable && !DeliveryInstance.TimerIsCountingDown)
            {
                deliveryManager_.ClaimEarnedDelivery(DeliveryInstance);
                DeliveryInstance = null;
            }
        }

        public void StartDeliveryCountdown()
        {
            deliveryManager_.BeginEarnedDeliveryCountdown(DeliveryInstance);
        }


        /// <summary>
        /// Runs the timer work every frame, but only while a delivery exists and is counting down.
        /// </summary>
        void Update()
        {
            // A collected slot holds no delivery until it is destroyed at the end of the frame.
            if(DeliveryInstance != null && DeliveryInstance.TimerIsCountingDown){
                RunDeliveryTimer();
            }
            else{
                return;
            }
        }

        private void RunDeliveryTimer()
        {
            deliveryCountingTimeText_.text = deliveryManager_.GetReadableTimeRemainingStringForDelivery(DeliveryInstance);
            // With 10 seconds or less left, the hurry button and the on-its-way text are hidden
            // and the cost label stops updating. Otherwise the cost is recomputed every frame as
            // the remaining time shrinks.
            if(deliveryManager_.GetTotalSecondsRemainingForDelivery(DeliveryInstance) <= 10){
                hurryRoot_.SetActive(false);
                onItsWayText_.gameObject.SetActive(false);
            }
            else{
                TimeSpan t = TimeSpan.FromSeconds(deliveryManager_.GetTotalSecondsRemainingForDelivery(DeliveryInstance));
                int cost = Mathf.CeilToInt((float)t.TotalMinutes / dataManager_.MiscConfigDB.Items[0].HurryValueInMinsOf1HC);
                cost = Mathf.Max(1, cost);
                hurryButtonText_.text = cost.ToString("n0");
            }
        }

        /// <summary>
        /// Zenject factory for slots. DeliveryInstance is assigned only after base.Create returns,
        /// so any code that runs during creation sees it as null.
        /// </summary>
        public class Factory : Factory<DeliverySlot>
        {
            public DeliverySlot Create(DeliveryInstance instance)
            {
                DeliverySlot slot = base.Create();

                slot.DeliveryInstance = instance;

                return slot;
            }
        }

        /// <summary>
        /// Public colours for deliveryTimeText_: TimerColour in the default and counting-down
        /// views, NormalColour in the instant-open view.
        /// </summary>
        public Color TimerColour;
        public Color NormalColour;
        public Color ReadyColour;
        private ParticleSystem basketParticles_;
        private InventoryManager inventoryManager_;
        private DeliveryManager deliveryManager_;
        private WorldManager worldManager_;

        private Text basketRarityText_;
        private LocalizedText localizedBasketRarity_;

        private Image basketCardImage_;
        private FloatyTextBehaviour.Factory floatyTextFactory_;
        /// <summary>
        /// Tooltip from the first hurry tap. The second tap destroys it if it still exists.
        /// </summary>
        private FloatyTextBehaviour hurryConfirmFloatyText_;
        private GameObject deliveryAvailable_;
        private Transform deliveryTimer_;
        private Text deliveryTimeText_;
        private LocalizedText localizedDeliveryTime_;
        private Text deliveryCountingTimeText_;
        private Text arrivesInText_;
        private Image deliveryImage_;
        private GameObject deliveryRoot_;
        private Text tapToStartText_;
        private LocalizedText localizedTapToStart_;
        private Text tapToCollect_;
        private GameObject moreInfo_;
        private GameObject ropeForCard_;
        private Image basketArrived_;
        private GameObject deliveryInfo_;
        private GameObject deliveryArrivedIcon1_;
        private GameObject deliveryArrivedIcon2_;
        private Text onItsWayText_;
        private GameObject hurryButton_;
        private GameObject hurryRoot_;
        /// <summary>
        /// True between the first and second hurry taps. It is cleared by the second tap, by the
        /// 2.5 s timer or by ToggleMoreInfo.
        /// </summary>
        private bool hurryConfirm = false;
        private Text hurryButtonText_;
        private DeliveryStartButton StartButton;
        private GameObject StartButtonGO;
        private GameObject instantOpenHolder_;
        private Text instantOpenCostText_;
    }
}
