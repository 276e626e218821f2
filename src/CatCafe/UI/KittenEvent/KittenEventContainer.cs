/*
 * Drives the kitten event HUD: a progress bar and a button that slide between a resting position
 * and one offset by MoveDistanceX/MoveDistanceY. Injection caches the children, the positions and
 * a currency-change listener. GameStarted sets the initial fill. ShowBarAndFill then slides the
 * bar in, animates it to the current currency-to-target ratio and slides it out, and it either
 * retracts the button or leaves it out with the active sprite when the target is reached. Every
 * movement, fill and countdown runs as a coroutine on this behaviour. StopAllCoroutines in
 * EmptyBar and ShowBarAndFill therefore cancels all of them at once, leaving moving parts wherever
 * they were.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Managers;
using CatCafe.UI.Effects;
using Runaway.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CatCafe.UI.KittenEvent
{
    public class KittenEventContainer : UIBehaviour
    {
        private InventoryManager _inventoryManager;
        private WorldManager _worldManager;
        private TimeManager _timeManager;
        private ResourceManager _resourceManager;
        private DataManager _dataManager;
        private AudioManager _audioManager;

        private Transform _kittenEventHUD;
        private AnimatedProgressBar _kittenEventProgressBar;
        public GameObject KittenEventButtonHolder;
        private Text _timerText;

        private Vector3 _startingPosition;
        private Vector3 _targetPosition;
        private Vector3 _barOffset;

        public float MoveDistanceX = -100f;
        public float MoveDistanceY;
        public float animationSpeed = 5f;
        public float fillSpeed = 1f;

        [Inject]
        public void Initialise(InventoryManager inventoryManager, WorldManager worldManager, TimeManager timeManager, ResourceManager resourceManager, DataManager dataManager, AudioManager audioManager) {
            _worldManager = worldManager;
            _inventoryManager = inventoryManager;
            _timeManager = timeManager;
            _resourceManager = resourceManager;
            _dataManager = dataManager;
            _audioManager = audioManager;
            _inventoryManager.OnCurrencyModified += HandleKittenCurrencyModified;
            // These named children must exist under this object; the lookups run during injection,
            // so they are resolved before GameStarted.
            _kittenEventHUD = transform.SearchForNamedChild("KittenEventHUD");
            _kittenEventProgressBar = _kittenEventHUD.SearchForNamedChild<AnimatedProgressBar>("KittenEventBarHolder");
            KittenEventButtonHolder = _kittenEventHUD.SearchForNamedChild("KittenEventButton").gameObject;

            // Both move targets come from this container's own local position, and are applied to
            // the button's and bar's local positions.
            _startingPosition = transform.localPosition;
            // Example: start (0,0,0) with MoveDistanceX -100 gives target (-100,0,0).
            _targetPosition = transform.localPosition + new Vector3(MoveDistanceX, MoveDistanceY, 0f);
            // The bar's resting offset is added to each bar target, so the bar keeps its relative
            // placement while it slides.
            _barOffset = _kittenEventProgressBar.transform.localPosition;
        }

        public void GameStarted() {
            int kittenEventTarget = _dataManager.MiscConfigDB.Items[0].KittenModeTarget;
            // The float cast avoids integer division; 30 kittens of a 120 target gives 0.25.
            _kittenEventProgressBar.StaticBar.fillAmount = (float)_worldManager.GetInventory().KittenCurrency / kittenEventTarget;
            // _timerText is only assigned here, so GameStarted must run before StartTimer or the
            // countdown has no text to write to.
            _timerText = KittenEventButtonHolder.GetComponentInChildren<Text>();
            // If the target is already met on load, the button is shown in its active state
            // straight away.
            if (_worldManager.GetInventory().KittenCurrency >= kittenEventTarget) {
                KittenEventButtonHolder.GetComponent<Image>().sprite = _resourceManager.GetSpriteFromEnum(IconSpriteType.KittenEventActive);
                StartCoroutine(RunMoveKittenButton(_targetPosition));
            }
        }

        private void HandleKittenCurrencyModified(TransactionReceiptInstance transactionReceipt) {
            // The receipt event fires for every currency, so other currencies are ignored.
            if (transactionReceipt.TransactionInstance.Currency == Currency.KittenCurrency) {
                long currentFunds = _worldManager.GetInventory().KittenCurrency;
                // Only a balance of exactly zero (e.g. after the event spends the currency) resets
                // the bar; other changes leave it for ShowBarAndFill.
                if (currentFunds == 0) {
                    EmptyBar();
                }
            }
        }

        private void EmptyBar() {
            // This stops every coroutine here, including a running countdown and any slide in
            // progress.
            StopAllCoroutines();
            _kittenEventProgressBar.SkipAnimation(0);
        }

        public void ShowBarAndFill(long amount) {
            // Stopping first prevents two fill sequences from animating the same bar at once.
            StopAllCoroutines();
            StartCoroutine(ShowKittenBarAndFillCoroutine(amount));
        }

        private IEnumerator ShowKittenBarAndFillCoroutine(long amount) {
            int kittenEventTarget = _dataManager.MiscConfigDB.Items[0].KittenModeTarget;
            KittenEventButtonHolder.GetComponent<Image>().sprite = _resourceManager.GetSpriteFromEnum(IconSpriteType.KittenEventNormal);
            // The button slide is started without waiting, so it runs alongside the bar slide
            // below.
            StartCoroutine(RunMoveKittenButton(_targetPosition));
            yield return ShowKittenEventBar();

            // Slowly fill the bar
            float fillAmount = _kittenEventProgressBar.StaticBar.fillAmount;
            // The target fill comes from the live inventory, not from the amount argument; 90 of
            // 120 gives 0.75.
            float targetFillAmount = (float)_worldManager.GetInventory().KittenCurrency / kittenEventTarget;

            yield return _kittenEventProgressBar.AnimateProgressBarOverTime(fillAmount, targetFillAmount, 1f);
            yield return new WaitForSeconds(0.5f);
            // A fill below 1 retracts the button; reaching 1 keeps it out with the active sprite
            // so it can be pressed.
            if (targetFillAmount < 1f) {
                StartCoroutine(RunMoveKittenButton(_startingPosition));
                KittenEventButtonHolder.GetComponent<Image>().sprite = _resourceManager.GetSpriteFromEnum(IconSpriteType.KittenEventNormal);
                yield return HideKittenEventBar();
            } else {
                KittenEventButtonHolder.GetComponent<Image>().sprite = _resourceManager.GetSpriteFromEnum(IconSpriteType.KittenEventActive);
                yield return HideKittenEventBar();
            }
        }

        public IEnumerator ShowKittenEventBar() {
            _audioManager.PlaySFX(AudioEvent.SwooshIn);
            // Yielding the started coroutine makes the caller wait until the bar has fully
            // arrived.
            yield return StartCoroutine(RunMoveKittenBar(_targetPosition));

        }

        public IEnumerator HideKittenEventBar() {
            _audioManager.PlaySFX(AudioEvent.SwooshOut);
            yield return StartCoroutine(RunMoveKittenBar(_startingPosition));
        }

        public void ShowKittenEventButton() {
            StartCoroutine(RunMoveKittenButton(_targetPosition));
        }

        public void HideKittenEventButton() {
            StartCoroutine(RunMoveKittenButton(_startingPosition));
        }

        public void StartTimer(TimeSpan time) {
            // The end time uses TimeManager's clock, so the countdown follows that clock rather
            // than frame time.
            DateTime endTime = _timeManager.GetTime() + time;
            StartCoroutine(EventCountdown(endTime));
        }

        private IEnumerator EventCountdown(DateTime endTime) {
            TimeSpan timeToTake = endTime - _timeManager.GetTime();
            // The loop runs once per frame; the span is recomputed after the check, so the final
            // text shown can be zero or slightly negative.
            while (timeToTake > TimeSpan.Zero) {
                timeToTake = endTime - _timeManager.GetTime();
                _timerText.text = TimeManager.GetFriendlyTimeString(timeToTake, true);
                yield return 0;
            }
        }


        /// <summary>
        /// Moves the button at animationSpeed units per second; at 5 and 60 fps each step is about
        /// 0.083 units.
        /// </summary>
        private IEnumerator RunMoveKittenButton(Vector3 targetPosition) {
            bool hasArrived = false;
            while (hasArrived == false) {
                Vector3 newPos = Vector3.MoveTowards(KittenEventButtonHolder.transform.localPosition, targetPosition, animationSpeed * Time.deltaTime);
                // Arrival is tested on the position before this frame's move, so the loop ends one
                // frame after reaching the target. This exact test works because MoveTowards lands
                // exactly on the target once within one step.
                hasArrived = (targetPosition - KittenEventButtonHolder.transform.localPosition).magnitude < float.Epsilon;
                KittenEventButtonHolder.transform.localPosition = newPos;
                yield return null;
            }

            Debug.Log("Done moving Kitten button");
        }

        private IEnumerator RunMoveKittenBar(Vector3 targetPosition) {
            bool hasArrived = false;
            while (hasArrived == false) {
                // The bar's target is the shared position plus its resting offset, matching how
                // _barOffset was captured.
                Vector3 newPos = Vector3.MoveTowards(_kittenEventProgressBar.transform.localPosition, targetPosition + _barOffset, animationSpeed * Time.deltaTime);
                hasArrived = (targetPosition + _barOffset - _kittenEventProgressBar.transform.localPosition).magnitude < float.Epsilon;
                _kittenEventProgressBar.transform.localPosition = newPos;
                yield return null;
            }

        }

    }
}
