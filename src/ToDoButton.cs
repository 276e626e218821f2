using CatCafe;
using CatCafe.Localization;
using CatCafe.Managers;
using CatCafe.UIControllers;
using CatCafe.Enums;
using DG.Tweening;
using Runaway.Extensions;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class ToDoButton : MenuButtonBase
{
    ResourceManager _resourceManager;
    MenuManager _menuManager;
    WorldManager _worldManager;
    Image _buttonImage;
    GameObject _catPaw;
    ParticleSystem _ps;
    IconSpriteType _currentIcon;
    public bool FirstTimeClicked = false;

    [Inject]
    void Initialise(GoalController goalController, ShelfController shelfController, AudioManager audioManager, InputBlockerManager inputBlockerManager, ItemSelectionScrollViewManager itemSelectionScrollViewManager, ResourceManager resourceManager, MenuManager menuManager, WorldManager worldManager)
    {
        // The button's controller is the goal controller, and its IsShowing value decides the
        // highlight after a paw wipe.
        Controller = goalController;
        _resourceManager = resourceManager;
        _menuManager = menuManager;
        _menuManager.AddButtonToManagedMenuButtons(this);
        _worldManager = worldManager;
    }

    void Awake()
    {
        _buttonImage = transform.SearchForNamedChild<Image>("ToDoIcon");
        _catPaw = transform.SearchForNamedChild("CatPaw").gameObject;
        _ps = transform.SearchForNamedChild<ParticleSystem>("Particle System");
        _currentIcon = IconSpriteType.ToDoIconNormal;
    }

    public void ToggleGoalMenu()
    {
        // The paw is hurried first so a running wipe is cut short before the menu toggles.
        HurryPawAnimation();
        if (FirstTimeClicked)
        {
            FirstTimeClicked = false;
            // Clearing the alert on the first click uses forced, so the icon swaps at once without
            // the paw wipe.
            SetButtonAlertStatus(false, true);
        }
        _menuManager.MenuButtonClicked(this);
    }

    public override void SetButtonHighlightStatus(bool highlighted)
    {
        if (highlighted)
        {
            // Only the two plain icons change here, and the else branch handles only the two
            // highlighted ones. Any other state keeps its sprite but is still resized below.
            if (_currentIcon == IconSpriteType.ToDoIconNormal)
            {
                _currentIcon = IconSpriteType.ToDoIconNormalHighlighted;
                _buttonImage.sprite = _resourceManager.GetSpriteFromEnum(_currentIcon);
            }
            else if (_currentIcon == IconSpriteType.ToDoIconAlert)
            {
                _currentIcon = IconSpriteType.ToDoIconAlertHighlighted;
                _buttonImage.sprite = _resourceManager.GetSpriteFromEnum(_currentIcon);
            }
        }
        else
        {
            if (_currentIcon == IconSpriteType.ToDoIconNormalHighlighted)
            {
                _currentIcon = IconSpriteType.ToDoIconNormal;
                _buttonImage.sprite = _resourceManager.GetSpriteFromEnum(_currentIcon);
                ResizeToDoImage();
            }
            else if (_currentIcon == IconSpriteType.ToDoIconAlertHighlighted)
            {
                _currentIcon = IconSpriteType.ToDoIconAlert;
                _buttonImage.sprite = _resourceManager.GetSpriteFromEnum(_currentIcon);
            }
        }
        ResizeToDoImage();
    }

    public void SetButtonAlertStatus(bool alert, bool forced = false)
    {
        // Below inventory level 3 the icon never changes to or from alert.
        if (_worldManager.GetInventory().Level < 3)
            return;


        // FirstTimeClicked keeps the alert icon even when alert is false.
        if (alert || FirstTimeClicked)
        {
            if (_currentIcon == IconSpriteType.ToDoIconNormal)
                ChangeIcon(IconSpriteType.ToDoIconAlert, forced);
            else if (_currentIcon == IconSpriteType.ToDoIconNormalHighlighted)
                ChangeIcon(IconSpriteType.ToDoIconAlertHighlighted, forced);
            else
                ChangeIcon(IconSpriteType.ToDoIconAlert, forced);

        }
        else
        {
            if (_currentIcon == IconSpriteType.ToDoIconAlert)
                ChangeIcon(IconSpriteType.ToDoIconNormal, forced);
            else if (_currentIcon == IconSpriteType.ToDoIconAlertHighlighted)
                ChangeIcon(IconSpriteType.ToDoIconNormalHighlighted, forced);
        }
    }

    void ResizeToDoImage()
    {
        if (_currentIcon == IconSpriteType.ToDoIconNormal || _currentIcon == IconSpriteType.ToDoIconAlert)
        {
            // Plain icons are 60 by 60 at y -10, and highlighted icons are 100 by 100 at y -6.2.
            _buttonImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 60);
            _buttonImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 60);
            _buttonImage.transform.localPosition = new Vector2(0, -10);
        }
        else if (_currentIcon == IconSpriteType.ToDoIconNormalHighlighted || _currentIcon == IconSpriteType.ToDoIconAlertHighlighted)
        {
            _buttonImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 100);
            _buttonImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 100);
            _buttonImage.transform.localPosition = new Vector2(0, -6.2f);
        }
    }

    /// <summary>
    /// Only a change between the two unhighlighted icons plays the paw wipe, and only when not
    /// forced. In every other case the sprite is swapped at once without the wipe.
    /// </summary>
    void ChangeIcon(IconSpriteType icon, bool forced = false)
    {
        bool shouldErase = false;
        if (!forced)
        {
            if (_currentIcon == IconSpriteType.ToDoIconNormal || _currentIcon == IconSpriteType.ToDoIconAlert)
            {
                if (icon == IconSpriteType.ToDoIconNormal || icon == IconSpriteType.ToDoIconAlert)
                    shouldErase = true;
            }
        }

        // The state is updated before the wipe starts, so calls made during the wipe already see
        // the new icon.
        _currentIcon = icon;

        if (shouldErase)
        {
            StopAllCoroutines();
            Sprite i = _resourceManager.GetSpriteFromEnum(icon);
            StartCoroutine(eraseChalk(i));
        }
        else
        {
            _buttonImage.sprite = _resourceManager.GetSpriteFromEnum(icon);
            ResizeToDoImage();
        }
        shouldErase = false;
    }

    IEnumerator eraseChalk(Sprite icon)
    {
        // The paw drops to y -110, wiggles by 15 degrees in 0.15 second steps, and swaps the
        // sprite halfway through the wiggle. The whole wipe takes about one second.
        yield return _catPaw.transform.DOLocalMove(new Vector3(0, -110, 0), .15f).WaitForCompletion();
        _ps.Play();
        Vector3 shakeRotation = new Vector3(0, 0, 15);
        yield return _catPaw.transform.DORotate(shakeRotation, .15f).WaitForCompletion();
        yield return _catPaw.transform.DORotate(-shakeRotation, .15f).WaitForCompletion();
        yield return _catPaw.transform.DORotate(shakeRotation, .15f).WaitForCompletion();
        _buttonImage.sprite = icon;
        _buttonImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 60);
        _buttonImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 60);
        // The highlight is reapplied from whether the goal menu is showing, in case it opened or
        // closed during the wipe.
        SetButtonHighlightStatus(Controller.IsShowing);
        yield return _catPaw.transform.DORotate(-shakeRotation, .15f).WaitForCompletion();
        yield return _catPaw.transform.DORotate(Vector3.zero, .15f).WaitForCompletion();
        yield return _catPaw.transform.DOLocalMove(new Vector3(0, -175, 0), .15f);
    }

    public void HurryPawAnimation()
    {
        StopAllCoroutines();
        // The paw snaps back to its resting y of -175, and the image is resized to match the
        // current icon.
        _catPaw.transform.DOLocalMove(new Vector3(0, -175, 0), .15f);
        _ps.Stop();
        ResizeToDoImage();
    }
}
