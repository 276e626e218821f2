/*
 * Registers itself for the game-start signal during injection. On the first session only, it
 * starts the first-time setup coroutine on this component, which repeats the first-time check
 * after one frame.
 */
using CatCafe.Behaviours;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Managers;
using CatCafe.Interfaces;
using UnityEngine;
using Zenject;

public class StartOfGameContainer : MonoBehaviour, IGameStartable
{
    #region Dependency Injection
	StartOfGameManager _startOfGameManager;
	WorldManager _worldManager;

	[Inject]
    public void Initialise(StartOfGameManager startOfGameManager, WorldManager worldManager, StartableManager startableManager)
    {
	    _startOfGameManager = startOfGameManager;
	    _worldManager = worldManager;
	    startableManager.RegisterForStartup(this);
    }

	#endregion

	public void GameStarted()
	{
		var inventory = _worldManager.GetInventory();
		if (inventory.firstTimePlaying)
		{
			StartCoroutine(_startOfGameManager.FirstTimeStartingGame());
		}
	}
}
