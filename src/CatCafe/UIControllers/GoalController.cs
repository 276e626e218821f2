/*
 * Shows the goals hub together with the shelf menu and adds a World input blocker with no tap
 * handler. Hiding removes that blocker after 0.5 seconds and hides both the hub and the shelf.
 */
using CatCafe.Enums;
using CatCafe.Hub;
using CatCafe.Managers;
using CatCafe.UI.Shelf;
using CatCafe.UIControllers;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CatCafe.UIControllers
{
public class GoalController : UIMenuController
{
    private HubContainer _hubContainer;
    private ShelfController _shelfController;
    private InputBlockerManager _inputBlockerManager;

    [Zenject.Inject]
    public void Initialise(HubContainer hubContainer, ShelfController shelfController, InputBlockerManager inputBlockerManager)
    {

        _hubContainer = hubContainer;
        _shelfController = shelfController;
        _inputBlockerManager = inputBlockerManager;

        SetUIBehaviour(_hubContainer);
    }

    public override void ShowMenu()
    {
        // HideMenu removes this World blocker only when IsShowing is still true, checked before
        // the base hide runs.
        _inputBlockerManager.CreateBlockingLayer(BlockerLayer.World, true, false, null, true);
        base.ShowMenu();
        _shelfController.ShowMenu();
    }
    
    public override void HideMenu()
    {
        if(IsShowing)
            _inputBlockerManager.RemoveBlockingLayer(BlockerLayer.World, 0.5f);
        base.HideMenu();
        _hubContainer.HideMenu();
        _shelfController.HideMenu();
    }

    /// <summary>
    /// Toggles only the hub object's active state, leaving IsShowing and the blocker unchanged;
    /// ShelfController calls it when a game closes.
    /// </summary>
    public void SetGoalsVisible(bool visible)
    {
        _hubContainer.gameObject.SetActive(visible);
    }
}
}
