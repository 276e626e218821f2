/*
 * Drives the in-game event menu, choosing between a double-reward panel and a regular event panel
 * as the active UI behaviour. Event status updates from the event manager feed SetIGEventType,
 * which swaps the panel. Showing refreshes the panel, animates it in and adds a HUD-and-world
 * input blocker whose tap goes through MenuManager with the event button. HideMenu animates the
 * panel out and removes that blocker after 0.2 seconds.
 */
using CatCafe.Enums;
using CatCafe.Managers;
using CatCafe.UIControllers;
using System;
using Zenject;
using UnityEngine;
using CatCafe.UI;

namespace CatCafe.UI.InGameEvent
{
public class IGEventController : UIMenuController
{
	private MenuManager _menuManager;
	private InputBlockerManager _inputBlockerManager;
	private IGEventPanel _igEventContainer;
	private DoubleRewardEventPanel _doubleRewardEventContainer;
	private IGEventManager _igEventManager;
	private IGEventButton _igButton;
	private IGEventType _currentEventType;

	[Inject]
	private void Initialize(IGEventPanel iGEventContainer, DoubleRewardEventPanel doubleRewardEventContainer, MenuManager menuManager, InputBlockerManager inputBlockerManager, IGEventManager igEventManager)
	{
		_menuManager = menuManager;
		_inputBlockerManager = inputBlockerManager;
		_igEventContainer = iGEventContainer;
		_doubleRewardEventContainer = doubleRewardEventContainer;
		_igEventManager = igEventManager;
		// The scene's event button is looked up once and later passed to MenuManager as the
		// clicked button whenever the panel is closed.
		_igButton = UnityEngine.Object.FindObjectOfType<IGEventButton>();

		_igEventManager.OnEventStatusUpdated += HandleEventStatusUpdated;

		SetUIBehaviour(iGEventContainer);
	}

	public void SetIGEventType(IGEventType eventType)
	{
		_currentEventType = eventType;

		UIBehaviour uiBehaviour = null; 
		
		// The three double-reward types share one panel; RegularEvent and any other value fall
		// back to the regular panel.
		switch (eventType)
		{
			case IGEventType.DoubleCurrencyEvent:
			case IGEventType.DoubleTokensEvent:
			case IGEventType.DoubleFishEvent:
				uiBehaviour = _doubleRewardEventContainer;
				break;
			case IGEventType.RegularEvent:
			default:
				uiBehaviour = _igEventContainer;
				break;
		}

		// Switching the behaviour while the menu is open first closes the open panel and its
		// blocker through the menu manager, as a tap on the blocker does.
		if (IsShowing && uiBehaviour != UIBehaviour)
		{
			_menuManager.MenuButtonClicked(_igButton);
		}
		SetUIBehaviour(uiBehaviour);
	}
	
	public override void ShowMenu()
	{
		base.ShowMenu();

		UIBehaviour.RefreshPanel();
		UIBehaviour.StopAllCoroutines();
		UIBehaviour.StartCoroutine(UIBehaviour.AnimateIn(this));

		_inputBlockerManager.CreateBlockingLayer(BlockerLayer.HUDandWorld, true, true, InputBlockerHideHandler, true);
	}

	public override void HideMenu()
	{
		// A second hide does nothing, and the animation and blocker removal run only when the
		// panel object is active.
		if (IsShowing)
		{
			IsShowing = false;
			if (UIBehaviour.gameObject.activeSelf)
			{
				UIBehaviour.StopAllCoroutines();
				UIBehaviour.StartCoroutine(UIBehaviour.AnimateOut(this));
				_inputBlockerManager.RemoveBlockingLayer(BlockerLayer.HUDandWorld, 0.2f);
			}
		}
	}

	/// <summary>
	/// Calls the base hide directly, bypassing this class's animated override.
	/// </summary>
	public void HideEventMenu()
	{
		base.HideMenu();
	}

	private void InputBlockerHideHandler()
	{
		_menuManager.MenuButtonClicked(_igButton);
	}

	public void HandleEventStatusUpdated(bool eventIsActive)
	{
		if (eventIsActive)
		{
			//Set the correct panel if there's an ig event active.
			SetIGEventType(_igEventManager.ActiveIGEvent.EventType);
		}
	}
}
}
