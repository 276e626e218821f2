// Stand-in for Zenject's ITickable and TickableManager, with Pause/Resume as the game's StartableManager calls them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenject
{
    public interface ITickable
    {
        void Tick();
    }

    /// <summary>Ticks every ITickable bound in its container once a frame (driven by the context's Update), unless paused.</summary>
    public class TickableManager
    {
        readonly DiContainer _container;
        List<ITickable> _tickables;
        bool _paused;

        internal TickableManager(DiContainer container)
        {
            _container = container;
        }

        public void Pause()
        {
            _paused = true;
        }

        public void Resume()
        {
            _paused = false;
        }

        internal void Initialize()
        {
            if (_tickables == null)
            {
                _tickables = _container.ResolveAllLocal<ITickable>();
            }
        }

        internal void Update()
        {
            if (_paused || _tickables == null)
            {
                return;
            }
            foreach (ITickable tickable in _tickables)
            {
                try
                {
                    tickable.Tick();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
