/*
 * Builds a scrollable list of news stories and a row of dots marking the story nearest the view's
 * centre. Awake finds the viewport parts, fixes a world-space centre point and creates one
 * NewsItem for each active news entry in the current language. Start then sizes the dot row to
 * that count and highlights the first dot. Image downloads start only when the view is shown.
 */
using System.Linq;
using System.Collections.Generic;
using CatCafe.Data;
using Runaway.Extensions;
using DG.Tweening;
using UnityEngine;
using CatCafe.Instances;
using CatCafe.Managers;
using CatCafe.UI.InGameEvent;
using Zenject;

namespace CatCafe.Hub
{
    public class NewsView : MonoBehaviour 
    {
        Canvas _resizableCanvas;
        RectTransform _rootRect;

        Vector2 _centerPoint;
        /// <summary>
        /// Offset in world units from the root's position to the point treated as the view's
        /// centre.
        /// </summary>
        public Vector2 CenterPointOffset = new Vector2(0, 2.5f);

        Transform _contentRoot;

        List<NewsItem> _newsItems = new List<NewsItem>();
        StoryTracker _storyTracker;

        DataManager _dataManager;
        ResourceManager _resourceManager;
        LocalizationManager _localizationManager;
        NewsItem.Factory _newsItemFactory;

        [Inject]
        private void Initialize(DataManager dataManager, ResourceManager resourceManager, LocalizationManager localizationManager, NewsItem.Factory newsItemFactory)
        {
            _dataManager = dataManager;
            _resourceManager = resourceManager;
            _localizationManager = localizationManager;
            _newsItemFactory = newsItemFactory;
        }

        void Awake()
        {
            var parent = transform.SearchForNamedChild("NewsViewport");
            var scrollable = transform.SearchForNamedChild("NewsViewport/ScrollableContent");
            _contentRoot = scrollable.SearchForNamedChild("Content");
            _resizableCanvas = GetComponentInParent<Canvas>();
            _rootRect = GetComponent<RectTransform>();
            // Captured once, so moving the root later does not change the point UpdateStoryTracker
            // measures against.
            _centerPoint = _rootRect.position + (Vector3)CenterPointOffset;
            _storyTracker = parent.SearchForNamedChild<StoryTracker>("StoryTracker");
            // Items are created in Awake so that Start can read their count when sizing the story
            // dots.
            GetNewsItems();
        }

        void Start()
        {
            _storyTracker.SetLength(_newsItems.Count);
            _storyTracker.SetActiveStory(0);
        }

        public void SetNewsViewActive(bool active)
        {
            gameObject.SetActive(active);

            if(active)
            {
                CheckNewsImagesLoaded();
            }
        }

        /// <summary>
        /// A linear scan keeps the item whose position is closest to the centre point. Because the
        /// test is strict, a tie keeps the earlier item; with items 3 and 1 units away, the second
        /// wins. An empty list leaves the dots untouched.
        /// </summary>
        public void UpdateStoryTracker()
        {
            if (!_newsItems.Any()) return;
            NewsItem closestItem = _newsItems[0];

            foreach (NewsItem item in _newsItems)
            {
                Vector2 dist = (Vector2)closestItem.transform.position - _centerPoint;
                float sqrMagnitude = ((Vector2)item.transform.position - _centerPoint).magnitude;

                closestItem = (sqrMagnitude < dist.magnitude) ? item : closestItem;
            }

            _storyTracker.SetActiveStory(_newsItems.IndexOf(closestItem));
		}
		
        public void GetNewsItems()
        {
            var news = _dataManager.NewsDB.Items.ToList();
            // Sorts ascending by date and then reverses, so the newest entry comes first: dates 1,
            // 3, 2 give 3, 2, 1.
            news = news.OrderBy(i => i.Date).ToList().Reverse<NewsData>().ToList();
            foreach (var item in news)
            {
                if (item.IsActive && item.HasFieldsForLanguage(_localizationManager.Language))
                {
                    NewsFieldsData temp = item.GetNewsFields(_localizationManager.Language);
                    _newsItemFactory.Create(temp.Title, item.Date, item.Image, temp.Body, temp.ButtonText, item.ButtonURL, item.ButtonActive, _contentRoot);
                }
            }
            // The list is read back from the content hierarchy, so its order and count are those
            // of the NewsItem children under the content root.
            _newsItems = new List<NewsItem>(_contentRoot.GetComponentsInChildren<NewsItem>());
        }

        /// <summary>
        /// Starts a load only for items whose image is not yet loaded, so reopening the view skips
        /// finished images.
        /// </summary>
        public void CheckNewsImagesLoaded()
        {
            foreach (var news in _newsItems)
            {
                if(!news.LoadedNewsImage)
                {
                    news.StartLoadingStoryImage(news.ImageURL);
                }
            }
        }
    }
}
