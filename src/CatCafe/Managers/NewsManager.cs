/*
 * On game start, scans the news database for stories dated after the last recorded date. If any
 * exist, the class's own OnNewNewsStoryFound handler records the newest story's date in
 * WorldManager.
 */
using CatCafe.Data;
using CatCafe.Interfaces;
using System;
using UnityEngine;
using Zenject;

namespace CatCafe.Managers
{
    public class NewsManager : IGameStartable
    {
        private StartableManager _startableManager;
        private DataManager _dataManager;
        private WorldManager _worldManager;

        public void GameStarted() {
            CheckForNewNews();
        }

        [Inject]
        void Initialize(StartableManager startableManager, DataManager dataManager, WorldManager worldManager) {
            _startableManager = startableManager;
            _dataManager = dataManager;
            _worldManager = worldManager;

            _startableManager.RegisterForStartup(this);

            // This subscription gives the event a listener, which the unguarded invocation in
            // CheckForNewNews needs.
            OnNewNewsStoryFound += HandleNewNewsStoryFound;
        }

        public void CheckForNewNews() {
            Boolean foundNewStory = false;
            // Starting from the stored date makes the loop find the maximum over only strictly
            // later stories, so a story dated exactly at the stored date triggers nothing.
            DateTime newestStoryDateTime = _worldManager.GetLastRegisteredNewsStoryDate();

            foreach(NewsData newsStory in _dataManager.NewsDB.Items) {
                if(newsStory.Date > newestStoryDateTime) {
                    newestStoryDateTime = newsStory.Date;
                    foundNewStory = true;
                }
            }

            if(foundNewStory) {
                OnNewNewsStoryFound(newestStoryDateTime);
            }
        }

        public void HandleNewNewsStoryFound(DateTime newStoryDateTime) {
            Debug.LogFormat("FOUND LATEST NEWS STORY: {0}", newStoryDateTime);
            _worldManager.SetLastRegisteredNewsStoryDate(newStoryDateTime);
        }

        public delegate void NewNewsStoryFoundHandler(DateTime dateTime);
        public event NewNewsStoryFoundHandler OnNewNewsStoryFound;
    }
}
