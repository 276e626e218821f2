/*
 * Base for canvases that need a game-start callback: injection registers each instance with the
 * startable manager, and subclasses override the empty GameStarted hook.
 */
using CatCafe.Interfaces;
using CatCafe.Managers;
using UnityEngine;
using Zenject;

namespace CatCafe.UI.Canvases
{
    public class BaseGameCanvas : MonoBehaviour, IGameStartable
    {
        [Inject]
        protected virtual void Initialise(StartableManager startableManager)
        {
            startableManager.RegisterForStartup(this);
        }

        public virtual void GameStarted()
        {
        }
    }
}
