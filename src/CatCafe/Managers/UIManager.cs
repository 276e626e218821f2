/*
 * Keeps references to the menu and item-selection controllers that a scene passes in, and forwards
 * show, hide and query calls to them when they are set. Canvas fitting is two-step: ResizeCanvases
 * finds every CanvasResizer in the scene and, on tall screens only, resizes each one to the
 * device's safe area.
 */
using UnityEngine;
using Zenject;
using UnityEngine.UI;
using CatCafe.UIControllers;
using CatCafe.UI;
using CatCafe.Data;

namespace CatCafe.Managers {
	public class UIManager
	{
		DeviceManager _deviceManager;
		MenuPanelController _menuPanelController;
		ItemSelectionScrollViewManager _itemSelectionScrollViewManager;
		/// <summary>
		/// Stays null until ResizeCanvases runs, and FitUIToScreen walks whatever this holds.
		/// </summary>
		CanvasResizer[] _canvasResizers = null;
		//##### Injection #####

		[Inject]
		void Initialise(DeviceManager deviceManager)
		{
			_deviceManager = deviceManager;
		}

		public void ResizeCanvases()
		{
			// Collected again on every call, so resizers added after a previous call are included.
			_canvasResizers = GameObject.FindObjectsOfType<CanvasResizer>();
			if (_deviceManager.IsTallScreen)
			{
				FitUIToScreen();
			}
		}

		/// <summary>
		/// Until this is called, HideUI and ShowUI do nothing and IsItemSelectionScrollviewOpen
		/// reports false.
		/// </summary>
		public void SetManagers(MenuPanelController menuPanelController, ItemSelectionScrollViewManager itemSelectionScrollViewManager)
		{
			_menuPanelController = menuPanelController;
			_itemSelectionScrollViewManager = itemSelectionScrollViewManager;
		}

		public void HideUI()
		{
			if (_menuPanelController != null)
			{
				_menuPanelController.HideMenu();
			}
		}

		public void ShowUI()
		{
			if (_menuPanelController != null)
			{
				_menuPanelController.ShowMenu();
			}
		}

		public bool IsItemSelectionScrollviewOpen()
		{
			if (_itemSelectionScrollViewManager != null)
			{
				return _itemSelectionScrollViewManager.IsItemSelectionScrollviewOpen();
			}
			return false;
		}

		public void FitUIToScreen()
		{
			Rect safeArea = _deviceManager.ScreenSafeArea;
			foreach (CanvasResizer canvasResizer in _canvasResizers)
			{
				canvasResizer.ResizeCanvas(safeArea);
			}

		}
	}
}
