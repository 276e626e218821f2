/*
 * Places a boundary object at the right edge of the unlocked world area and shows the level needed
 * for the next expansion on its lock label. It positions itself when the game start is signalled
 * and again whenever the expansion manager reports a new area.
 */
using CatCafe.CameraControl;
using CatCafe.Data;
using CatCafe.Instances;
using CatCafe.Managers;
using CatCafe.Interfaces;
using UnityEngine;
using UnityEngine.Purchasing;
using Zenject;
using Runaway.Extensions;

namespace CatCafe.Behaviours
{
	public class WorldBoundaryBehaviour : MonoBehaviour, IGameStartable
    {
        #region Injected

		[Inject]
		ExpansionManager _expansionManager;
		
		[Inject]
		StartableManager _startableManager;

		[Inject]
		LocalizationManager _localisationManager;

		#endregion
		
        CameraController _cameraController;

		ExpansionLockBehaviour _elb;

		private void Awake()
		{
			_cameraController = Camera.main.GetComponent<CameraController>();
			// The lock is the child named LockBehaviour.
			_elb = transform.SearchForNamedChild<ExpansionLockBehaviour>("LockBehaviour", false);
		}

		private void Start()
		{
			_startableManager.RegisterForStartup(this);
			_expansionManager.OnUpdateWorldArea += HandleUpdateWorldArea;
		}

		public void GameStarted()
		{
			SetVisibleArea(_expansionManager.TotalUnlockedArea);
			UpdateLockIcon();
		}
		
		void HandleUpdateWorldArea(Rect area)
		{
			SetVisibleArea(area);
			UpdateLockIcon();
		}

		void UpdateLockIcon()
		{
			int nextUnlockLevel = _expansionManager.GetNextUnlockLevel();
			// A value of -1 means there is no further unlock level, so the lock is hidden and no
			// label is written.
			if (nextUnlockLevel == -1)
			{
				_elb.SetVisible(false);
				return;
			}
			string lockString = string.Format(_localisationManager.GetString("LEVEL_LOCK_TEXT"), nextUnlockLevel);
			_elb.UpdateLabel(lockString);
		}
		
		public void SetVisibleArea(Rect area)
        {
	        Vector2 areaMax = area.max;
			Vector2 screenOffset = _cameraController.GetCameraSize();
			float margin = _expansionManager.CameraMargin;

			var numberOfUnlockedExpansions = _expansionManager.GetNumberOfUnlockedExpansions();
			// With one expansion, x is the area centre plus the camera half-width plus half the
			// margin: centre 0, half-width 2.8 and margin 1 give 3.3. y is always 0.
			if (numberOfUnlockedExpansions > 1)
			{
				transform.position = new Vector2(areaMax.x + margin, 0f);
			}
			else
			{
		        transform.position = new Vector2(area.center.x + (screenOffset.x / 1f) + margin/2f, 0f);
			}
        }
    }
}
