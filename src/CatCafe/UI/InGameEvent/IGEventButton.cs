/*
 * Menu button for in-game events that shows the event's icon and countdown, lights a badge when a
 * reward can be claimed, and can open the event panel by itself. Injection wires it to the event
 * manager's start, finish and status events, and Start registers it for game ticks. Tick, the
 * start handler and OpenEventPanel share three flags. _tappedThisSession gates the reward badge,
 * _wantsToOpen requests an automatic opening once all menus are closed, and lastOpenedForIndex
 * stops the same reward from triggering that opening twice.
 */
using System.Collections;
using UnityEngine;
using CatCafe.Enums;
using CatCafe.Interfaces;
using CatCafe.Managers;
using Runaway.Extensions;
using UnityEngine.UI;
using Zenject;

namespace CatCafe.UI.InGameEvent
{
    public class IGEventButton : MenuButtonBase, IGameTickable
    {
        GameObject _badge;
        bool _tappedThisSession;

        Transform _rootTransform;

        Text _eventTimeLabel;

        Image _eventIcon;

        Sprite _catnipEventSprite, _matatabiEventSprite, _leavesEventSprite, _paperballEventSprite, _tokenEventSprite, _fishEventSprite;

        MenuManager _menuManager;
        IGEventManager _igEventManager;
        InventoryManager _inventoryManager;
        StartableManager _startableManager;
        ResourceManager _resourceManager;

        bool _wantsToOpen;
        /// <summary>
        /// -1 means no reward has triggered an automatic opening yet; indexes from
        /// IsAnyRewardAvailable above -1 count as available.
        /// </summary>
        int lastOpenedForIndex = -1;
        
        [Inject]
        public void Initialise(MenuManager menuManager, IGEventController igEventController, IGEventManager igEventManager, InventoryManager inventoryManager, StartableManager startableManager,
                               ResourceManager resourceManager)
        {
            Controller = igEventController;
            _menuManager = menuManager;
            _igEventManager = igEventManager;
            _inventoryManager = inventoryManager;
            _startableManager = startableManager;
            _resourceManager = resourceManager;
            _menuManager.AddButtonToManagedMenuButtons(this);
            
            _igEventManager.OnNewEventStarted += OnEventStartedHandler;
            _igEventManager.OnEventFinished += OnEventFinishedHandler;
            _igEventManager.OnEventStatusUpdated += HandleEventStatusUpdated;

            _catnipEventSprite = _resourceManager.GetSpriteFromEnum(IconSpriteType.CatnipEvent);
            _matatabiEventSprite = _resourceManager.GetSpriteFromEnum(IconSpriteType.MatatabiEvent);
            _leavesEventSprite = _resourceManager.GetSpriteFromEnum(IconSpriteType.LeavesEvent);
            _paperballEventSprite = _resourceManager.GetSpriteFromEnum(IconSpriteType.PaperBallEvent);
            _tokenEventSprite = _resourceManager.GetSpriteFromEnum(IconSpriteType.BonusTokenEvent);
            _fishEventSprite = _resourceManager.GetSpriteFromEnum(IconSpriteType.BonusFishEvent);

            GetReferences();
        }

        void GetReferences()
        {
            _badge = transform.SearchForNamedChild("Badge").gameObject;
            _rootTransform = transform.parent;
            _eventTimeLabel = transform.SearchForNamedChild<Text>("EventTimerLabel");
            _eventIcon = transform.SearchForNamedChild<Image>("EventIcon");
        }

        /// <summary>
        /// Runs as a coroutine. The badge starts hidden, and after two seconds the reward checks in
        /// Tick are switched on if an event is already running or the player is level 5 or higher.
        /// </summary>
        IEnumerator Start()
        {
            _startableManager.RegisterForTickUpdates(this);
            _badge.SetActive(false);
            yield return new WaitForSeconds(2f);
            if (_igEventManager.EventIsActive)
            {
                _tappedThisSession = true;
            }
            
            if (_inventoryManager.GetPlayerLevel() >= 5)
                _tappedThisSession = true;
        }

        void OnEventStartedHandler(Data.IGEventData igEventData)
        {
            gameObject.SetActive(true);
            // If a menu is open or the player is below level 6, the badge is shown and reward
            // checks pause until the player taps. Otherwise the panel is queued to open from Tick.
            if (!_menuManager.allMenusClosed || _inventoryManager.GetPlayerLevel() < 6) 
            {
                _tappedThisSession = false;
                _badge.SetActive(true);
            } 
            else 
            {
                _wantsToOpen = true;
            }
        }

        void OnEventFinishedHandler(Data.IGEventData igEventData)
        {
            gameObject.SetActive(false);
        }

        public void OpenEventPanel()
        {
            _wantsToOpen = false;
            _tappedThisSession = true;
            _menuManager.MenuButtonClicked(this);
        }

        public void HandleEventStatusUpdated(bool isEventCurrentlyActive)
        {
            // The parent is hidden first and shown again only above level 5 while an event runs,
            // so lower-level players never see the button's root.
            _rootTransform.gameObject.SetActive(false);
            if (_inventoryManager.GetPlayerLevel() > 5)
            {
                _rootTransform.gameObject.SetActive(isEventCurrentlyActive);
            }

            if (isEventCurrentlyActive)
            {
                // Picks the icon by event type, and for regular events by currency name. An
                // unlisted type or currency keeps the previous sprite and margins.
                switch (_igEventManager.ActiveIGEvent.EventType)
                {
                    case IGEventType.DoubleCurrencyEvent:
                    case IGEventType.DoubleTokensEvent:
                        _eventIcon.sprite = _tokenEventSprite;
                        setEventIconMargins(8);
                        break;
                    case IGEventType.DoubleFishEvent:
                        _eventIcon.sprite = _fishEventSprite;
                        setEventIconMargins(5);
                        break;
                    case IGEventType.RegularEvent:
                        switch (_igEventManager.ActiveIGEvent.EventCurrencyName)
                        {
                            case "EVENT_CURRENCY_LEAF":
                                _eventIcon.sprite = _leavesEventSprite;
                                setEventIconMargins(7);
                                break;
                            case "EVENT_CURRENCY_CATNIP":
                                _eventIcon.sprite = _catnipEventSprite;
                                setEventIconMargins(3);
                                break;
                            case "EVENT_CURRENCY_MATATABI":
                                _eventIcon.sprite = _matatabiEventSprite;
                                setEventIconMargins(0);
                                break;
                            case "EVENT_CURRENCY_PAPERBALL":
                                _eventIcon.sprite = _paperballEventSprite;
                                setEventIconMargins(9);
                                break;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Insets the icon equally on every side. A margin of 8 sets offsetMin to (8, 8) and
        /// offsetMax to (-8, -8), making the icon 16 units smaller than its parent on each axis.
        /// </summary>
        void setEventIconMargins(float margin)
        {
            var trans = _eventIcon.rectTransform;
            trans.offsetMax = new Vector2(-margin, -margin);
            trans.offsetMin = new Vector2(margin, margin);
        }

        public void Tick()
        {
            if (_igEventManager.EventIsActive)
            {
                // The countdown text is updated only while this object itself is active.
                if (gameObject.activeSelf)
                    _eventTimeLabel.text = TimeManager.GetEventCountdownTimeString(_igEventManager.GetTimeLeftForCurrentEvent());
                
                if (_tappedThisSession)
                {
                    var availableRewardIndex = _igEventManager.IsAnyRewardAvailable();
                    // Only regular events light the badge for rewards; for other types the badge
                    // is cleared.
                    if (_igEventManager.ActiveIGEvent.EventType == IGEventType.RegularEvent && _igEventManager.IsAnyRewardAvailable() > -1)
                    {
                        _badge.SetActive(true);
                        // The automatic opening fires once per reward index. If index 2 becomes
                        // available at level 6, an opening is queued and 2 is recorded; later
                        // ticks with 2 do nothing, and index 3 would queue again. Below level 6
                        // only the badge shows.
                        if (availableRewardIndex != lastOpenedForIndex)
                        {
                            if (_inventoryManager.GetPlayerLevel() >= 6) {
                                _wantsToOpen = true;
                                lastOpenedForIndex = availableRewardIndex;
                            }
                        }
                    }
                    else
                    {
                        _badge.SetActive(false);
                    }
                }

                // A queued opening waits until every menu is closed, then OpenEventPanel clears
                // the request.
                if (_menuManager.allMenusClosed && _wantsToOpen)
                {
                    OpenEventPanel();
                }
            }
        }
    }
}
