/*
 * Button handler that asks the game manager to save as part of logging out.
 */
using UnityEngine;
using Zenject;
using CatCafe.Managers;

public class LogoutButton : MonoBehaviour
{
	private GameManager _gameManager;

    [Inject]
    private void Initialise(GameManager gameManager)
    {
		_gameManager = gameManager;
	}

	#region Public Methods
	public void OnTapLogout()
    {
        Debug.Log("AttemptToSaveGame");
		_gameManager.SaveFromLogout();
	}
	#endregion Public Methods
}
