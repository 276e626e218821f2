/*
 * Hooks the login scene into the shared back-button handling. On start it registers a quit action
 * under a fixed key, every Escape press asks the back-button manager to run its registered
 * actions, and the action is removed again on destroy.
 */
using UnityEngine;
using Zenject;

namespace CatCafe.Managers
{
	public class LoginSceneManager : MonoBehaviour
	{
		[Inject]
		private BackButtonManager _backButtonManager;

		private const string QuitActiionKey = "LOGIN_QUIT";

		private void Start()
		{
			_backButtonManager.AddBackButtonAction(QuitActiionKey, QuitGame, priority: 1);
		}

		private void Update()
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				_backButtonManager.TriggerBackButton();
			}
		}

		private void OnDestroy()
		{
			_backButtonManager.RemoveBackButtonAction(QuitActiionKey);
		}

		private bool QuitGame()
		{
			if (Application.platform == RuntimePlatform.Android)
			{
				// On Android the app is moved to the background through the current activity
				// instead of being quit; the returned true reports the back press as handled.
				AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
				activity.Call<bool>("moveTaskToBack", true);
			}
			else
			{
				Application.Quit();
			}
			
			return true;
		}
	}
}
