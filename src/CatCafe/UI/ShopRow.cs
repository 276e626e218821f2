/*
 * A shop row with a localised title and an optional countdown to an expiry time. Awake finds the
 * title and countdown children. AddTimer stores the expiry, moves the title to the top-left corner
 * and shows the countdown. While the row is enabled, a coroutine rewrites the countdown text every
 * frame as the expiry time minus TimeManager's localised time.
 */
using CatCafe.Localization;
using CatCafe.Managers;
using Runaway.Extensions;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CatCafe.UI
{
    public class ShopRow : StackedRowsLayoutElement
    {
        public class Factory : Factory<ShopRow>
        {
        }

        /// <summary>
        /// Offset of the title from its top-left anchor once a timer is added: 10 units left and 25
        /// up.
        /// </summary>
        private static readonly Vector2 TITLE_LEFT_ALIGNED_SPACING = new Vector2(-10, 25);

        private RectTransform _title;
        private RectTransform _countdown;
        private Text _countdownText;
        private LocalizedText _localizedTitleText;
        private DateTime _expiryTime;
        private Coroutine _countingDown;

        [Inject] private TimeManager _timeManager;

        public bool IsTitleVisible
        {
            get { return _title.gameObject.activeSelf; }
            set { _title.gameObject.SetActive(value); }
        }

        protected override void Awake()
        {
            base.Awake();
            _title = transform.SearchForNamedChild<RectTransform>("Title");
            _localizedTitleText = _title.GetComponentInChildren<LocalizedText>();
            _countdown = transform.SearchForNamedChild<RectTransform>("Countdown");
            _countdownText = _countdown.GetComponentInChildren<Text>();
        }

        /// <summary>
        /// Any running countdown is stopped before a new one starts, so re-enabling never leaves
        /// two loops writing the text.
        /// </summary>
        private void OnEnable()
        {
            if (_countingDown != null)
            {
                StopCoroutine(_countingDown);
            }
            _countingDown = StartCoroutine(DoUpdateCountdownText());
        }

        private void OnDisable()
        {
            if (_countingDown != null)
            {
                StopCoroutine(_countingDown);
            }
        }

        public void SetLocalisedTitle(string key)
        {
            _localizedTitleText.SetKeyAndUpdate(key);
        }

        public void AddTimer(DateTime expiryTime)
        {
            _expiryTime = expiryTime;
            // Vector2.up is (0, 1), so the anchors and pivot all move to the row's top-left
            // corner.
            _title.anchorMin = Vector2.up;
            _title.anchorMax = Vector2.up;
            _title.pivot = Vector2.up;
            _title.anchoredPosition = TITLE_LEFT_ALIGNED_SPACING;
            _countdown.gameObject.SetActive(true);
        }

        /// <summary>
        /// Loops until OnDisable stops it or OnEnable restarts it, and it runs whether or not
        /// AddTimer has set an expiry.
        /// </summary>
        private IEnumerator DoUpdateCountdownText()
        {
            while (true)
            {
                TimeSpan remainingDuration = _expiryTime - _timeManager.GetLocalisedTime();
                string timerText = TimeManager.GetFriendlyTimeString(remainingDuration, true);
                _countdownText.text = timerText;
                yield return null;
            }
        }
    }
}
