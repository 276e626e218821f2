/*
 * Drives a furniture picker: category tabs over a horizontally scrolling row of furniture cards,
 * plus a body that can slide down and back up. BuildContents creates cards from the factory, hides
 * world floor and wall cards already in use, and enables only the tabs that match some card. While
 * the panel is shown, a coroutine checks every 0.1 s which card sits furthest left on screen and
 * selects its tab. NavigateToCategory pauses that sync through NavigatingToSection while it tweens
 * the row to the first card of a category.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zenject;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using CatCafe.Behaviours;
using CatCafe.Enums;
using CatCafe.UIControllers;
using CatCafe.Managers;
using Runaway.Extensions;

namespace CatCafe.UI.CustomScrollRect
{
    public class FurnitureScrollContainer : ScrollRectContainer
    {
        /// <summary>
        /// Players below level 2 get no shift buttons in Show and a forced drag hint in
        /// FinishedAnimatingIn.
        /// </summary>
        public const float ShowHintLevelCutoff = 2f;

        /// <summary>
        /// Only a non-temporary ShiftDown sets this flag; ShiftUp clears it.
        /// </summary>
        public bool IsDownShifted = false;
        /// <summary>
        /// Anchored Y the body slides to when shifted down; ShiftUp returns it to 0.
        /// </summary>
        public float DownShiftedPosition = 0f;
        public Vector2 ArrowDownShiftedPosition = Vector2.zero;
        public Vector2 ArrowDefaultPosition = Vector2.zero;

        Camera _mainCamera;
        List<FurnitureCard> _furnitureCards = new List<FurnitureCard>();
        GameObject _tabs;
        ScrollRectTab[] _tabList;
        RectTransform _shiftButtonRoot;
        Transform _rectBody;
        Image _shiftDownButton;
        Image _shiftUpButton;
        Text _removeHintText;
        RecycleArea _recycleArea;
        /// <summary>
        /// Kept so Show and NavigateToCategory can stop a running loop before starting another, so
        /// two tab-sync loops never run at once.
        /// </summary>
        public Coroutine TabUpdateRoutine;
        FurnitureCard.Factory _furnitureFactory;
        FurnitureManager _furnitureManager;
        InventoryManager _inventoryManager;
        StartableManager _startableManager;

        /// <summary>
        /// Left offset used in NavigateToCategory before the first card.
        /// </summary>
        float HORIZONTAL_SCROLL_PADDING = 9.5f;

        [Inject]
        void InitializeManagers(FurnitureCard.Factory furnitureFactory, FurnitureManager furnitureManager, InventoryManager inventoryManager)
        {
            _furnitureFactory = furnitureFactory;
            _furnitureManager = furnitureManager;
            _inventoryManager = inventoryManager;
        }
        
        protected override void CheckSetup()
        {
            base.CheckSetup();
            // These lookups fill the fields that Awake, Show and the shift methods dereference, so
            // they must have run before any of those.
            _shiftButtonRoot = transform.SearchForNamedChild<RectTransform>("ShiftButtonRoot");
            _rectBody = transform.SearchForNamedChild("RectBody");
            _tabs = _rectBody.SearchForNamedChild("Tabs").gameObject;
            _shiftDownButton = _shiftButtonRoot.SearchForNamedChild<Image>("ShiftDownButton");
            _shiftUpButton = _shiftButtonRoot.SearchForNamedChild<Image>("ShiftUpButton");
            _removeHintText = _shiftButtonRoot.SearchForNamedChild<Text>("RemoveHintText");
            _recycleArea = transform.SearchForNamedChild<RecycleArea>("RecycleArea");
        }

        protected void Awake()
        {
            base.Awake();
            // Depends on _tabs having been found already; the tab set is captured once here and
            // later tab updates only toggle and select these tabs.
            _tabList = _tabs.GetComponentsInChildren<ScrollRectTab>();
			_mainCamera = Camera.main;
            Contents.OnDragEvent += HandleContentsDragged;
            DoIphoneXChanges();
        }
        
        public override void Show(BehaviourBase selectedBehaviour, FurnitureType furnitureType = FurnitureType.Normal)
        {
            base.Show(selectedBehaviour, furnitureType);
            _shiftButtonRoot.gameObject.SetActive(true);
            BuildContents(selectedBehaviour, furnitureType);
            SetSwitchButtonUp(false);

            // The root was just enabled above, so low-level players briefly get it switched back
            // off here.
            if (_inventoryManager.GetPlayerLevel() < ShowHintLevelCutoff)
            {
                _shiftButtonRoot.gameObject.SetActive(false);
            }

            // Restarting rather than only starting avoids stacking tab-sync loops when Show is
            // called again while shown.
            if (TabUpdateRoutine != null)
            {
                StopCoroutine(TabUpdateRoutine);
            }

            TabUpdateRoutine = StartCoroutine(UpdateRoutine());
        }

        public override void Hide()
        {
            base.Hide();
            SetSwitchButtonUp(true);
            _hintsManager.DragHint.Hide();
            // An instant shift-up resets the body and arrows, so the next Show starts from the
            // unshifted layout.
            ShiftUp(true);
        }

        public void SetHintTextVisible(bool visible)
        {
            _removeHintText.gameObject.SetActive(visible);
        }

        public void SetRecycleAreaActive(bool active)
        {
            _recycleArea.gameObject.SetActive(active);
        }

        protected override void CardWasDraggedOut()
        {
            _hintsManager.DragHint.Hide();
        }

        public void HandleContentsDragged()
        {
        }

        void SetSwitchButtonUp(bool up)
        {
            _shiftUpButton.gameObject.SetActive(up);
            _shiftDownButton.gameObject.SetActive(!up);
        }

        public void ShiftUp(bool isInstant = false)
        {
            // The instant path zeroes the whole anchored position, while the animated path tweens
            // only Y over 0.2 s.
            if (isInstant)
            {
                (_rectBody.transform as RectTransform).anchoredPosition = Vector2.zero;
                _shiftButtonRoot.anchoredPosition = ArrowDefaultPosition;
            }
            else
            {
                (_rectBody.transform as RectTransform).DOAnchorPosY(0f, .2f);
                (_shiftButtonRoot.transform as RectTransform).DOAnchorPosY(ArrowDefaultPosition.y, .2f);
            }

            SetSwitchButtonUp(false);

            IsDownShifted = false;

            // Cards are refreshed after every shift; during an animated shift this happens before
            // the tween finishes.
            RefreshCardsInScrollView();
        }

        void RefreshCardsInScrollView()
        {
            foreach (var card in _furnitureCards)
            {
                card.RefreshCardFields();
            }
        }

        public void ShiftDown()
        {
            ShiftDown(false);
        }

        public void ShiftDown(bool isTemp, bool isInstant = false)
        {
            if (isInstant)
            {
                (_rectBody.transform as RectTransform).anchoredPosition = new Vector2(0f, DownShiftedPosition);
                _shiftButtonRoot.anchoredPosition = ArrowDownShiftedPosition;
            }
            else
            {
                (_rectBody.transform as RectTransform).DOAnchorPosY(DownShiftedPosition, .2f);
                (_shiftButtonRoot.transform as RectTransform).DOAnchorPosY(ArrowDownShiftedPosition.y, .2f);
            }

            SetSwitchButtonUp(true);
            // A temporary shift leaves the flag as it was, and a permanent one sets it. For
            // example, temp after permanent stays true, and temp alone stays false.
            IsDownShifted |= !isTemp;
            RefreshCardsInScrollView();
        }

        public void BuildContents(List<FurnitureType> furnitureType)
        {
            // Only the first category is used and no behaviour is passed; an empty list throws
            // here.
            BuildContents(null, furnitureType[0]);
        }
        
        public override void BuildContents(BehaviourBase selectedBehaviour, FurnitureType furnitureType = FurnitureType.Normal)
        {
            var type = ItemType.FurnitureStorage;
            var selectionList = _worldManager.GetAllItemsOfType(type);
            if (selectionList.Count == 0)
            {
                Debug.LogErrorFormat("No items of type {0}", type);
                return;
            }

            SetTabToSelectedFurnitureType(furnitureType);

            var validFurnitureForCustomisation = _furnitureManager.GetValidFurnitureForCustomisation();

            // Cards are rebuilt only when the counts differ, so a list with the same count but
            // different furniture keeps the old cards.
            if (validFurnitureForCustomisation.Count() != _cardRectTransformList.Count)
            {
                foreach (var rectTrans in _cardRectTransformList)
                {
                    // Destroy is deferred to the end of the frame, so deactivating first keeps old
                    // cards from showing alongside the new ones.
                    rectTrans.gameObject.SetActive(false);
                    Destroy(rectTrans.gameObject);
                }

                _cardRectTransformList.Clear();
                _furnitureCards.Clear();
                
                // _furnitureCards holds one card per valid item, in the manager's order;
                // NavigateToCategory's index math relies on that order.
                foreach (var instance in validFurnitureForCustomisation)
                {
                    var itemButton = _furnitureFactory.Create(instance);
                    itemButton.transform.SetParent(ContentHolder, false);
                    _furnitureCards.Add(itemButton);
                }
            }

            base.BuildContents(selectedBehaviour, furnitureType);

            // Hiding in-use world cards happens after the base build, and the tabs are then
            // recomputed from the full card list.
            UpdateFurnitureCardsShown(furnitureType);

            UpdateTabs();
        }

        public void NavigateToCategory(List<FurnitureType> furnitureCategories)
        {
            // Makes UpdateRoutine skip tab sync so it does not overwrite the chosen tab while the
            // row moves.
            NavigatingToSection = true;
            SetTabToSelectedFurnitureType(furnitureCategories[0]);

            // If no card matches any category, the index stays 0 and the row scrolls to the start.
            int categoryIndex = 0;
            for (int i = 0; i < _furnitureCards.Count(); i++)
            {
                if (furnitureCategories.Contains(_furnitureCards[i]._referencedFurnitureData.FurnitureType))
                {
                    categoryIndex = i;
                    break;
                }
            }

            // Assumes every card shares the first card's width. For example, padding 9.5, width
            // 200, WallCushioning 10 and index 3 give -(9.5 + 210 * 3) = -639.5.
            float scrollCoord = -(HORIZONTAL_SCROLL_PADDING + (_cardRectTransformList[0].sizeDelta.x + WallCushioning) * categoryIndex);

            // Stops any scrolling or inertia already in progress so it cannot fight the 0.15 s
            // tween.
            Contents.StopAllCoroutines();
            Contents.ResetInertia();

            if (TabUpdateRoutine != null)
            {
                StopCoroutine(TabUpdateRoutine);
            }

            var seq = DOTween.Sequence();
            seq.Append(Contents.transform.DOLocalMoveX(scrollCoord, .15f));
            // Bounds checking and tab sync resume only once the row has arrived.
            seq.OnComplete(() =>
            {
                Contents.StartCoroutine(Contents.CheckBounds());
                TabUpdateRoutine = StartCoroutine(UpdateRoutine());
                NavigatingToSection = false;
            });
        }

        public void UpdateFurnitureCardsShown(FurnitureType furnitureType)
        {
            UpdateFurnitureCardsShown(new List<FurnitureType> { furnitureType });
        }

        public void UpdateFurnitureCardsShown(List<FurnitureType> furnitureType)
        {
            SetTabToSelectedFurnitureType(furnitureType[0]);

            foreach (var card in _furnitureCards)
            {
                //Hide WorldFloor & WorldWall cards if they're already in use
                if (card._referencedFurnitureData.FurnitureType == FurnitureType.WorldFloor || card._referencedFurnitureData.FurnitureType == FurnitureType.WorldWall)
                {
                    // A card is shown unless its ID equals the current customisation ID for its
                    // type; other card types keep their active state.
                    bool show = _worldManager.GetCustomisationID(card._referencedFurnitureData.FurnitureType) != card._referencedFurnitureData.ID;
                    card.gameObject.SetActive(show);
                }
            }

            UpdateCardsInScrollView(false);
        }

        public void UpdateTabs()
        {
            foreach (var tab in _tabList)
            {
                tab.gameObject.SetActive(false);
                
                // Cards hidden by UpdateFurnitureCardsShown still count here, so their tab stays
                // enabled.
                foreach (var card in _furnitureCards)
                {
                    if (tab.FurnitureTypes.Contains(card._referencedFurnitureData.FurnitureType))
                    {
                        tab.gameObject.SetActive(true);
                        break;
                    }
                }
            }
        }

        public void SetTabToSelectedFurnitureType(FurnitureType furnitureType)
        {
            bool tabFound = false;

            foreach (var tab in _tabList)
            {
                // Every active tab containing the type is selected, so two tabs can be selected at
                // once if both list it.
                if (tab.FurnitureTypes.Contains(furnitureType) && tab.gameObject.activeSelf)
                {
                    tabFound = true;
                    tab.SetSelected(true);
                }
                else
                {
                    tab.SetSelected(false);
                }
            }

            if(!tabFound)
            {
                // The fallback selects the first tab even when that tab is inactive.
                _tabList[0].SetSelected(true);
            }
        }

        public List<FurnitureType> GetTabSelected()
        {
            foreach (ScrollRectTab tab in _tabList)
            {
                if (tab.GetSelected())
                {
                    return tab.FurnitureTypes;
                }
            }

            // With no tab selected, callers get a single-item Normal list rather than null or an
            // empty list.
            return new List<FurnitureType> { FurnitureType.Normal };
        }

        public void ReturnToStartPosition()
        {
            // Moves the card row back to x 0 over 0.1 s.
            Contents.DOKill();
            Contents.transform.DOLocalMoveX(0, .1f);
        }
        
        public override void FinishedAnimatingIn()
        {
            // Unlike the cat list, this hint does not depend on the interaction count.
            if (_inventoryManager.GetPlayerLevel() < ShowHintLevelCutoff) // Only show this hint to the player if they're below level 2, 
            {
                _hintsManager.DragHint.ForceShow();
            }
        }

        void DoIphoneXChanges()
        {
            // Runs once from Awake; the zero-duration tweens place the tabs and shift buttons at
            // fixed anchored positions.
            if (_deviceManager.IsiPhoneX)
            {
                _tabs.GetComponent<RectTransform>().DOAnchorPos(new Vector2(50, 245), 0f);
                _shiftDownButton.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-40, 0), 0f);
                _shiftUpButton.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-40, 0), 0f);
            }
        }

        IEnumerator UpdateRoutine()
        {
            while (true)
            {
                // Skipped while NavigateToCategory is tweening; the loop still waits 0.1 s per
                // pass.
                if (!NavigatingToSection)
                {
                    // A card counts as visible when its pivot's viewport x is strictly between 0
                    // and 1, so a card whose pivot is off-screen is ignored even if part of it
                    // shows.
                    List<RectTransform> rectList = _cardRectTransformList.Where(i => _mainCamera.WorldToViewportPoint(i.transform.position).x > 0 && _mainCamera.WorldToViewportPoint(i.transform.position).x < 1).ToList();
                    if (rectList.Count == 0)
                    {
                        yield return new WaitForSeconds(0.1f);
                        continue;
                    }
                    RectTransform topLeftRect = rectList[0];

                    foreach (var rect in rectList)
                    {
                        // The leftmost visible card is the one with the smallest anchorMin.x, not
                        // the smallest screen position.
                        if (rect.anchorMin.x < topLeftRect.anchorMin.x)
                        {
                            topLeftRect = rect;
                        }
                    }

                    FurnitureType startFurnitureType = topLeftRect.GetComponent<FurnitureCard>()._referencedFurnitureData.FurnitureType;

                    // True once the row's local x is at or below MaxScrollWidth (for example, x
                    // -800 with MaxScrollWidth -800 gives 0). The last card's category is then
                    // chosen, so the final tab can be selected even when its card never becomes
                    // the leftmost visible one.
                    if (Contents.transform.localPosition.x - Contents.MaxScrollWidth <= float.Epsilon)
                    {
                        startFurnitureType = _furnitureCards.Last()._referencedFurnitureData.FurnitureType;
                    }
                    
                    SetTabToSelectedFurnitureType(startFurnitureType);
                }

                yield return new WaitForSeconds(0.1f);
            }
        }
    }
}
