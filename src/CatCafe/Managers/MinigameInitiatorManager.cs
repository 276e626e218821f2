/*
 * Creates minigame initiators for item instances and places each one at a random free navigation
 * point inside the world bounds.
 */
using CatCafe.Behaviours;
using CatCafe.Instances;
using UnityEngine;
using Zenject;

namespace CatCafe.Managers
{
    public class MinigameInitiatorManager
    {
        MinigameInitiator.Factory _minigameInitiatorFactory;
        WorldBounds _worldBounds;
        NavigationManager _navManager;
        [Inject]
        void Initialize(MinigameInitiator.Factory minigameInitiatorFactory, WorldBounds worldBounds, NavigationManager navManager)
        {
            _minigameInitiatorFactory = minigameInitiatorFactory;
            _worldBounds = worldBounds;
            _navManager = navManager;
        }
        public MinigameInitiator CreateMinigameInitiator(ItemInstance instance)
        {
            MinigameInitiator minigameInitiator = _minigameInitiatorFactory.Create(instance);
            // Only a non-null instance gets a random free point; with null, the initiator keeps
            // the position the factory gave it.
            if(instance != null)
                minigameInitiator.transform.position = _navManager.FindRandomFreePointInBounds(_worldBounds.Bounds);
            return minigameInitiator;
        }
    }
}
