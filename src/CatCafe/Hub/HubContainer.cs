using System;
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using Runaway.Extensions;
using CatCafe.Enums;
using CatCafe.UI;
using CatCafe.UI.Goal;
using CatCafe.Managers;
using Zenject;

namespace CatCafe.Hub
{
    /// <summary>
    /// A container for the world hub.
    /// </summary>
    public class HubContainer : UIBehaviour
    {
        public float OffScreenScale;
        public NewsView NewsView;

        public GoalView GoalView;

        /// <summary>
        /// A reference to the News Tab.
        /// </summary>
        private Image _newsTab;

        /// <summary>
        /// A reference to the attention icon beside the News tab.
        /// </summary>
        private Image _newsAttentionIcon;

        /// <summary>
        /// A reference to the Goals Tab.
        /// </summary>
        private Image _goalsTab;

        /// <summary>
        /// A collection of the tabs in this container.
        /// </summary>
        private List<Image> _tabs;

        public float OnScreenScale = 1f;
        public float OnScreenPosition = 90f;
        public float OffScreenPosition = -1050f;

        private AudioManager _audioManager;
        private NewsManager _newsManager;

        /// <summary>
        /// Initialises passed in management and view references using Zenject dependency injection.
        /// </summary>
        [Inject]
        private void Initialize(AudioManager audioManager, NewsManager newsManager)
        {
            _audioManager = audioManager;
            _newsManager = newsManager;
            
            // Found by child name, so renaming these objects in the prefab breaks the lookup.
            GoalView = transform.SearchForNamedChild<GoalView>("TaskView");
            NewsView = transform.SearchForNamedChild<NewsView>("NewsView");
            _newsTab = transform.SearchForNamedChild<Image>("Tabs/NewsTab");
            _newsAttentionIcon = _newsTab.transform.SearchForNamedChild<Image>("AttentionBadge");
            
            // Shows the badge whenever a new story arrives; ShowNewsView hides it again.
            _newsManager.OnNewNewsStoryFound += ShowNewsAttentionIcon;
        }

        void Awake()
        {
            GetReferences();
        }

        void Update()
        {
        }

        /// <summary>
        /// Collect references to fields that will be animated, and activate the default view.
        /// </summary>
        private void GetReferences()
        {
            _goalsTab = transform.SearchForNamedChild<Image>("Tabs/GoalTab");
            // Every Image under "Tabs" whose object name contains "Tab" counts as a tab, so other
            // images there must avoid that word.
            _tabs = transform.SearchForNamedChild("Tabs").GetComponentsInChildren<Image>().Where(i => i.gameObject.name.Contains("Tab")).ToList();
            DeselectAllTabs();
            // Goals is the default tab; deselecting everything first leaves exactly one tab
            // raised.
            SelectTab(_goalsTab);
        }

        /// <summary>
        /// Show the hub
        /// </summary>
        public override void ShowMenu()
        {
            // Ignored while already shown, so the slide-in never restarts from the off-screen
            // position.
            if (IsActive)
            {
                return;
            }
            base.ShowMenu();
            // Stops a slide-out in progress so its delayed base.HideMenu cannot close the hub just
            // after it reopens.
            StopAllCoroutines();
            StartCoroutine(AnimateIn());
            NewsView.CheckNewsImagesLoaded();
        }

        /// <summary>
        /// Make the goal view active.
        /// </summary>
        public void ShowGoalView()
        {
            SelectTab(_goalsTab);
            GoalView.SetGoalViewActive(true);
            NewsView.SetNewsViewActive(false);
        }

        /// <summary>
        /// Make the news view active.
        /// </summary>
        public void ShowNewsView()
        {
            SelectTab(_newsTab);
            _newsAttentionIcon.gameObject.SetActive(false);
            GoalView.SetGoalViewActive(false);
            NewsView.SetNewsViewActive(true);
        }

        public void ShowNewsAttentionIcon(DateTime dateTime)
        {
            _newsAttentionIcon.gameObject.SetActive(true);
        }

        /// <summary>
        /// Loop through all the tabs and deactivate them.
        /// </summary>
        public void DeselectAllTabs()
        {
            foreach (Image tab in _tabs)
            {
                DeselectTab(tab);
            }
        }

        /// <summary>
        /// Give a tab the deactivated appearance.
        /// </summary>
        /// <param name="tab">The tab to deactivate.</param>
        private void DeselectTab(Image tab)
        {
            // Deselected tabs fade to grey and drop 10 units over 0.2 seconds; SelectTab reverses
            // both.
            tab.DOColor(new Color(.8f, .8f, .8f), .2f);
            tab.rectTransform.DOLocalMoveY(-10, .2f);
        }

        /// <summary>
        /// Give a tab the activated appearance.
        /// </summary>
        /// <param name="tab">The tab to activate.</param>
        private void SelectTab(Image tab)
        {
            tab.DOColor(new Color(1, 1, 1), .2f);
            tab.rectTransform.DOLocalMoveY(0, .2f);
        }

        /// <summary>
        /// Hide the hub when the UI closes.
        /// </summary>
        public override void HideMenu()
        {
            if (!IsActive)
            {
                return;
            }
            // Cleared first so a repeated call returns early above.
            IsActive = false;
            if (!gameObject.activeSelf && IsActive)
            {
                gameObject.SetActive(true);
            }
            StopAllCoroutines();
            // Coroutines cannot start on an inactive object, so the slide-out runs only when the
            // hub is active.
            if (gameObject.activeSelf)
            {
                StartCoroutine(AnimateOut());
            }
        }

        /// <summary>
        /// Animates the hub onto the screen.
        /// </summary>
        public IEnumerator AnimateIn()
        {
            _audioManager.PlaySFX(AudioEvent.SlideInLong);
            //Activate the hub below the position it will end at.
            transform.localPosition = new Vector2(transform.localPosition.x, OffScreenPosition);
            yield return transform.DOLocalMove(new Vector2(transform.localPosition.x, OnScreenPosition), .5f)
                .SetEase(Ease.OutCirc);
        }

        /// <summary>
        /// Animates the hub off the screen.
        /// </summary>
        public IEnumerator AnimateOut()
        {
            _audioManager.PlaySFX(AudioEvent.SlideOutLong);
            float duration = .5f;

            transform.DOLocalMove(new Vector2(transform.localPosition.x, OffScreenPosition), duration)
            .SetEase(Ease.InCirc);

            // The tween is not awaited; waiting the same 0.5 seconds lets the slide finish before
            // the base hide runs.
            yield return new WaitForSeconds(duration);
            base.HideMenu();
        }
    }
}
