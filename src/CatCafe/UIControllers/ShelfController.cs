/*
 * Manages the shelf of games and the game portal. ShowGame toggles: picking the active game closes
 * it. Any other game deselects all games, adds a HUD-and-world blocker whose tap calls HideGame,
 * opens the portal on that game's item type and outlines the game. HideGame closes the portal,
 * removes the blocker, makes the goals visible again and clears the selection. The shelf is
 * registered with the back button as "Shelf" with value 300, and a back press closes an open game
 * first.
 */
using CatCafe.Enums;
using CatCafe.Hub;
using CatCafe.Managers;
using CatCafe.UI;
using CatCafe.UI.InputBlocking;
using CatCafe.UI.Shelf;
using CatCafe.UIControllers;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CatCafe.UIControllers
{
	public class ShelfController : UIMenuController
	{
		private GamePortal _gamePortal;
		private CatCafe.UI.Shelf.Shelf _shelf;
		private ShelfGame _currentlyActiveGame;
		private GoalController _goalController;
		private AudioManager _audioManager;
		private InputBlockerManager _inputBlockerManager;

		[Inject]
		private void Initialize(GoalController goalController, GamePortal gamePortal, CatCafe.UI.Shelf.Shelf shelf, AudioManager audioManager, InputBlockerManager inputBlockerManager, BackButtonManager backButtonManager)
		{
			this._goalController = goalController;
			this._gamePortal = gamePortal;
			this._shelf = shelf;
			this._audioManager = audioManager;
			this._inputBlockerManager = inputBlockerManager;

			SetUIBehaviour(shelf);

			InitialiseBackButton(backButtonManager, "Shelf", 300);
		}

		public void ShowGame(ShelfGame game)
		{
			this._audioManager.PlaySFX(AudioEvent.BasicButtonClick);

			if (_currentlyActiveGame == game)
			{
				HideGame();
				_shelf.DeselectAllGames();
				return;
			}

			_shelf.DeselectAllGames();

			_inputBlockerManager.CreateBlockingLayer(BlockerLayer.HUDandWorld, true, true, HideGame, true);
			_gamePortal.ShowMenu();
			_gamePortal.SetGame(game.ShelfItemType);

			_currentlyActiveGame = game;
			_currentlyActiveGame.SetOutlineActive(true);
		}

		public void HideGame()
		{
			Debug.Log("Hide game");
			_gamePortal.HideMenu();
			_inputBlockerManager.RemoveBlockingLayer(BlockerLayer.HUDandWorld, 0.2f);
			_goalController.SetGoalsVisible(true);
			_shelf.DeselectAllGames();
			_currentlyActiveGame = null;
		}

		public override void ShowMenu()
		{
			base.ShowMenu();
		}

		public override void HideMenu()
		{
			base.HideMenu();
			_gamePortal.HideMenu();
		}

		protected override bool HandleOnBackButton()
		{
			// Returns true to report the back press handled when a game was open; false means
			// nothing was closed here.
			if (_currentlyActiveGame != null)
			{
				HideGame();
				_shelf.DeselectAllGames();
				
				return true;
			}

			return false;
		}
	}
}
