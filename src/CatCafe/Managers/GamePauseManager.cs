/*
 * Broadcasts pause and resume to subscribers and measures how long the game stayed paused.
 * TriggerOnGamePaused notifies listeners and then records the start time. TriggerOnGameResumed
 * computes PauseDuration from that time and logs an app activation when saving is not local and
 * the Facebook manager is set. It then notifies resume listeners. Initialize receives both
 * dependencies through Zenject injection.
 */
using System;
using CatCafe.Injection;

namespace CatCafe.Managers
{
    /// <summary>
    ///   Only used to invoke the events now.
    /// </summary>
    public class GamePauseManager
    {
            public delegate void OnGamePausedHandler();
            public delegate void OnGameResumedHandler();

            private FacebookManager _facebookManager;
            private GlobalSettings _globalSettings;

            public OnGamePausedHandler OnGamePaused;
            public OnGameResumedHandler OnGameResumed;

            private DateTime _pauseStart;

            public TimeSpan PauseDuration { get; private set; }


            [Zenject.Inject]
            private void Initialize(FacebookManager facebookManager, GlobalSettings globalSettings)
            {
                    _facebookManager = facebookManager;
                    _globalSettings = globalSettings;
            }

            public void TriggerOnGamePaused()
            {
                    UnityEngine.Debug.Log("Game paused!");
                    if (OnGamePaused != null)
                    {
                            OnGamePaused();
                    }

                    // The start time is taken after the listeners return, so time they spend is
                    // not counted in PauseDuration.
                    _pauseStart = DateTime.Now;
            }

            public void TriggerOnGameResumed()
            {
                    // A resume with no earlier pause subtracts the default DateTime.MinValue,
                    // which gives a very large duration.
                    PauseDuration = DateTime.Now - _pauseStart;
                    UnityEngine.Debug.Log("Game was paused for " + PauseDuration);

                    if (!_globalSettings.SaveLocally && _facebookManager != null)
                    {
                            _facebookManager.LogAppActivationEvent();
                    }
                    UnityEngine.Debug.Log("Game resumed!");
                    if (OnGameResumed != null)
                    {
                            OnGameResumed();
                    }
            }
    }
}
