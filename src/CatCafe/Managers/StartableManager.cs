/*
 * Holds back game start-up and per-frame ticking until GameStarted is called. Zenject's tickable
 * manager stays paused from injection until then. GameStarted starts every registered startable
 * and then resumes it. Tickable registrations are queued and applied at the start of the next
 * Update, so the list is never changed while it is being iterated. Queued additions are applied
 * before queued removals.
 */
using CatCafe.Interfaces;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace CatCafe.Managers
{
    public class StartableManager : MonoBehaviour
    {
        private TickableManager _tickableManager;

        private bool _isGameStarted;

        private IList<IGameStartable> _startables = new List<IGameStartable>();

        private IList<IGameTickable> _tickables = new List<IGameTickable>();

        private bool _hasChanges;

        private Queue<IGameTickable> _tickablesToRemove = new Queue<IGameTickable>();

        private Queue<IGameTickable> _tickablesToAdd = new Queue<IGameTickable>();

        /// <summary>
        /// Pauses Zenject ticking as soon as injection runs, so nothing ticks before GameStarted
        /// calls Resume.
        /// </summary>
        [Inject]
        void Initialise(TickableManager tickableManager)
        {
            _tickableManager = tickableManager;
            _tickableManager.Pause();
        }

        public void GameStarted()
        {
            // By index, as a startable may register another while starting; that one is started
            // in turn.
            for (int i = 0; i < _startables.Count; i++)
            {
                _startables[i].GameStarted();
            }
            _tickableManager.Resume();
            _isGameStarted = true;
        }

        public bool IsGameStarted()
        {
            return _isGameStarted;
        }

        /// <summary>
        /// Duplicates are ignored. A startable registered after the game has started is started at
        /// once, because GameStarted will not run for it again.
        /// </summary>
        public void RegisterForStartup(IGameStartable startable)
        {
            if (!_startables.Contains(startable))
            {
                _startables.Add(startable);

                if (_isGameStarted)
                {
                    startable.GameStarted();
                }
            }
        }

        public void DeregisterForStartup(IGameStartable startable)
        {
            if (_startables.Contains(startable))
            {
                _startables.Remove(startable);
            }
        }

        /// <summary>
        /// A tickable already in the list is queued again only while it is queued for removal.
        /// Additions are applied before removals, so the list first holds it twice and then drops
        /// one copy, and it stays registered.
        /// </summary>
        public void RegisterForTickUpdates(IGameTickable tickable)
        {
            if (!_tickables.Contains(tickable) || _tickablesToRemove.Contains(tickable))
            {
                _tickablesToAdd.Enqueue(tickable);
                _hasChanges = true;
            }
        }

        /// <summary>
        /// Always queued; removing a tickable that is not in the list leaves the list unchanged.
        /// </summary>
        public void UnregisterForTickUpdates(IGameTickable tickable)
        {
            _tickablesToRemove.Enqueue(tickable);
            _hasChanges = true;
        }

        /// <summary>
        /// Applies the queued changes first, then ticks each tickable, but only after GameStarted
        /// has run.
        /// </summary>
        private void Update()
        {
            if (_hasChanges)
            {
                while (_tickablesToAdd.Count > 0)
                {
                    _tickables.Add(_tickablesToAdd.Dequeue());
                }
                while (_tickablesToRemove.Count > 0)
                {
                    _tickables.Remove(_tickablesToRemove.Dequeue());
                }
                _hasChanges = false;
            }

            if (_isGameStarted)
            {
                foreach (IGameTickable tickable in _tickables)
                {
                    tickable.Tick();
                }
            }
        }
    }
}
