/*
 * Handles one piece of furniture on the grid: selecting it, dragging it, and deciding where it
 * lands. Factory.Create builds it through Zenject, which runs Initialise to store the managers and
 * hide the selection and remove sprites. It then calls InitializeWithInstance to link the instance
 * and build a FurnitureAI, and Start loads the sprite, hitbox, shadow and navigation. Dragging
 * runs OnBeginDrag or PickUp, then OnDrag each frame, then OnEndDrag, and acts only when this
 * object is the EventSystem's selected object and furniture mode is on; any other drag is passed
 * to the camera panner. The drag steps and the two dialogue handlers share _pickedUp, the
 * first-drag flags, and the instance's IsPlaced, HasPreDragPosition and pre-drag coordinates.
 */
using CatCafe.AI;
using CatCafe.Animators;
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Events;
using CatCafe.Instances;
using CatCafe.Managers;
using CatCafe.Navigation;
using CatCafe.UI;
using CatCafe.UI.Effects;
using DG.Tweening;
using Runaway.Extensions;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace CatCafe.Behaviours
{
    [RequireComponent(typeof(BoxCollider2D))]
	public class FurnitureBehaviour : BehaviourBase, ISelectHandler, IDeselectHandler
	{
		private const string TOOLTIP_NEED_MORE_TOKENS = "TOOLTIP_NEED_MORE_TOKENS";
		private const bool DEBUG = false;

		public readonly float DefaultHitboxDepth = 0.65f;

		/// <summary>
		/// Red at 75% alpha, applied while the dragged item sits on a cell the obstacle rejects and
		/// the pointer is above the removal zone.
		/// </summary>
		public readonly Color InvalidPlacementTint = new Color(1.0f, 0.0f, 0.0f, 0.75f);
		/// <summary>
		/// White at 75% alpha, applied while the pointer is in the bottom removal zone, where
		/// letting go deletes the item.
		/// </summary>
		public readonly Color RemoveZoneTint       = new Color(1.0f, 1.0f, 1.0f, 0.75f);

		/// <summary>
		/// Added to the price tag anchor, which sits at the renderer's top-left corner (-width/2,
		/// height/2); a 2x3 renderer puts the tag at (-0.9, 1.4).
		/// </summary>
		public readonly Vector2 EdgeTagMargin = new Vector2(0.1f, -0.1f);
		/// <summary>
		/// Added to the collider size to size the selection sprite, so a 1.0x0.65 collider gets a
		/// 1.2x0.85 highlight.
		/// </summary>
		public readonly Vector2 SelectionBoxMargin = new Vector2(0.2f, 0.2f);

		/// <summary>
		/// Height in screen pixels from the bottom edge; IsInRemoveArea treats any pointer y below
		/// this as inside the removal zone.
		/// </summary>
		public readonly float RemovalZone = 120.0f;

		/// <summary>
		/// Vertical shift of the animator, computed in GenerateHitbox so the sprite's bottom lines
		/// up with the hitbox.
		/// </summary>
		protected Vector2 _rendererOffset;

		//Managers
		private FurnitureManager _furnitureManager;
		private ModalDialogueManager _modalDialogueManager;
		private AudioManager _audioManager;
		private LocalizationManager _localizationManager;
		private FloatyTextBehaviour.Factory _floatyTextFactory;
		private PriceTag.Factory _priceTagFactory;
		protected NavigationManager _navigationManager;
		private StatisticsManager _statsManager;
		private MenuManager _menuManager;
		private RecycleArea _recycleArea;
		private FurnitureInteraction.Factory _furnitureInteractionFactory;
		private DataManager _dataManager;

		private SpriteRenderer _selectionSprite;
		private SpriteRenderer _removeSprite;

		/// <summary>
		/// True from pickup (OnBeginDrag or PickUp) until a drop settles the item; while true,
		/// RefreshNavigationStatusForLoadedFurniture leaves the obstacle off.
		/// </summary>
		private bool _pickedUp;

		/* Private behaviours */
		private PriceTag _priceTag;

		public event FurnitureEventHandler OnPickedUp;
		public event FurnitureEventHandler OnPlaced;
		public event FurnitureEventHandler OnSelected;
		public event FurnitureEventHandler OnDeselected;

		/// <summary>
		/// Runs during Zenject injection; besides storing the managers it looks up the children
		/// named SelectionSprite and RemoveSprite and hides both.
		/// </summary>
		[Inject]
		private void Initialise(FurnitureManager furnitureManager, ModalDialogueManager modalDialogueManager, AudioManager audioManager,
			LocalizationManager localizationManager, FloatyTextBehaviour.Factory floatyTextFactory
			,PriceTag.Factory priceTagFactory, NavigationManager  navigationManager
			,StatisticsManager statsManager, MenuManager menuManager, RecycleArea recycleArea
			,FurnitureInteraction.Factory furnitureInteractionFactory, DataManager dataManager)
		{
			_furnitureManager = furnitureManager;
			_modalDialogueManager = modalDialogueManager;
			_audioManager = audioManager;
			_localizationManager = localizationManager;
			_floatyTextFactory = floatyTextFactory;
			_priceTagFactory = priceTagFactory;
			_navigationManager = navigationManager;
			_statsManager = statsManager;
			_menuManager = menuManager;
			_recycleArea = recycleArea;
			_furnitureInteractionFactory = furnitureInteractionFactory;
			_dataManager = dataManager;
			
			_selectionSprite = transform.SearchForNamedChild<SpriteRenderer>("SelectionSprite");
			_removeSprite = transform.SearchForNamedChild<SpriteRenderer>("RemoveSprite");
			
			SetSelectionEffectVisible(false);
			SetRemoveEffectVisible(false);
		}

		/// <summary>
		/// Links the instance to this behaviour, builds a new FurnitureAI wired to the child
		/// FurnitureAnimator, and caches NavigationObstacle and SnapToGrid. It creates a
		/// FurnitureInteraction only when the database entry has a nonzero InteractionTag. The
		/// Factory calls this straight after creation, before Unity runs Start, and Start relies on
		/// AI being set.
		/// </summary>
		public void InitializeWithInstance(FurnitureInstance furnitureInstance)
		{
			furnitureInstance.SetBehaviour(this);
			this.AI = new FurnitureAI();

			var animator = GetComponentInChildren<Animators.FurnitureAnimator>();
			this.AI.Animator = animator;
			
			this.NavigationObstacle = GetComponent<NavigationObstacle>();
			this.SnapToGrid = GetComponent<SnapToGrid>();

			var furnitureData = _dataManager.FurnitureDB.GetByID(furnitureInstance.ItemID);
			if (furnitureData.InteractionTag != 0)
			{
				_furnitureInteractionFactory.Create(furnitureInstance);
			}
		}
		
		protected override void Start()
		{
			base.Start();

			// The resources load first so the animator has its sprite before the sorting layer is
			// set.
			LoadResource();

			UpdateSortingLayer((FurnitureItemData)this.ItemInstance.Data);
		}

		public override void OnTapEnd(PointerEventData data)
		{
			// Only a tap that was not part of a drag selects the object; the EventSystem then
			// calls OnSelect.
			if (!data.dragging)
			{
				EventSystem.current.SetSelectedGameObject(this.gameObject);
			}
		}

		#region Selection
		private void SetSelectionEffectVisible(bool visible)
		{
			// Showing the box also resizes it to the current collider, so it follows hitbox
			// changes.
			_selectionSprite.enabled = visible;

			if (visible)
				ResizeSelectionBox();
		}

		private void SetRemoveEffectVisible(bool visible)
		{
			_removeSprite.enabled = visible;
		}

		public void OnSelect(BaseEventData eventData)
		{
			// Saves the current position as the pre-drag position, so a bad drop or a declined
			// recycle can snap back here.
			SetSelectionEffectVisible(true);
			(this.ItemInstance as FurnitureInstance).preDraggingPositionX = this.transform.position.x;
			(this.ItemInstance as FurnitureInstance).preDraggingPositionY = this.transform.position.y;

			if (OnSelected != null)
			{
				OnSelected(this, new FurnitureEventArgs(this.ItemInstance as FurnitureInstance));
			}
		}

		public void OnDeselect(BaseEventData eventData)
		{
			SetSelectionEffectVisible(false);
			
			if (OnDeselected != null)
			{
				OnDeselected(this, new FurnitureEventArgs(this.ItemInstance as FurnitureInstance));
			}
		}
		#endregion
		
		#region Drag
		/// <summary>
		/// This flag is never set back to true, so each behaviour creates at most one price tag;
		/// _firstDragFrame, below, is reset at the end of every drag.
		/// </summary>
		private bool _firstDragPreviewCheck = true;
		private bool _firstDragFrame = true;
		
		public override void OnDrag(PointerEventData data)
		{
			// Only the selected item moves in furniture mode; a drag on an item that is not
			// selected becomes a camera pan.
			if (EventSystem.current.currentSelectedGameObject == this.gameObject)
			{ //Selected, move
				if (_furnitureManager.IsFurnitureModeActive())
				{
					var furnitureData = (FurnitureItemData)this.ItemInstance.Data;
					var furnitureInstance = (FurnitureInstance)this.ItemInstance;
					
					//First time the player is trying to place this but it is not locked
					if (_firstDragPreviewCheck && _priceTag == null && furnitureInstance.IsPurchasePreview)
					{
						// A purchase preview gets a price tag with its cost on the first frame of
						// its first drag.
						Vector2 renderSize = AI.Animator.GetRendererSize();
						
						//Create Furniture Price Tag
						_priceTag = _priceTagFactory.Create();
						_priceTag.SetTarget(transform, new Vector2(- renderSize.x / 2, renderSize.y / 2) + EdgeTagMargin, 0.5f);
						_priceTag.SetText(furnitureData.Cost.ToString());
					}

					//On the first frame of dragging, re-enable the recycling area(only show when this is not a purchase preview)
					if (_firstDragFrame && !furnitureInstance.IsPurchasePreview)
					{
						// Owned furniture can be recycled, so the recycle area is shown and the
						// sprite moves to a UI layer to draw on top while dragged; OnEndDrag puts
						// the layer back.
						_recycleArea.Show();
						AI.Animator.SetSortingLayer("UIFrontEffects");
					}

					// While it moves, the item is marked unplaced, its shadow is hidden and its
					// obstacle is turned off; the drop or the dialogue handlers restore them.
					furnitureInstance.IsPlaced = false;
					_firstDragPreviewCheck = false;
					_firstDragFrame = false;
					
					SetShadowVisible(false);
					RefreshFurnitureNavigation(false);
					
					//Actually drag the game object
					transform.position = (Vector2)Camera.main.ScreenToWorldPoint(data.position);
					
					//Is this furniture currently in the recycle area?
					if (_recycleArea.IsPointInRecycleArea())
					{
						SetRemoveEffectVisible(false);
						AI.Animator.ResetRendererTint();
					}
					else
					{
						// Snapping uses the item's grid footprint, and the placement check below
						// runs on the snapped position.
						SnapToGrid.Snap(furnitureData.GridSizeX, furnitureData.GridSizeY);
						if (IsInPlacablePosition())
						{
							SetRemoveEffectVisible(false);
							AI.Animator.ResetRendererTint();
						}
						else
						{
							// The removal zone only matters when the cell is not placeable; on a
							// valid cell the tint is cleared even at the screen's bottom.
							if (IsInRemoveArea(data))
							{
								SetRemoveEffectVisible(true);
								AI.Animator.SetRendererTint(RemoveZoneTint);
							}
							else
							{
								SetRemoveEffectVisible(false);
								AI.Animator.SetRendererTint(InvalidPlacementTint);
							}
						}
					}
				}
			}
			else
			{ //From camera panner
				SwitchInputToCameraPanner(data);
			}
		}
		
		public override void OnBeginDrag(PointerEventData data)
		{
			// A drag becomes a pickup only if the item is selected and furniture mode is on.
			if (EventSystem.current.currentSelectedGameObject == gameObject && _furnitureManager.IsFurnitureModeActive())
			{ ///Selected, is a drag OWNED by us
				_pickedUp = true;

				if (OnPickedUp != null)
				{
					OnPickedUp(this, new FurnitureEventArgs(this.ItemInstance as FurnitureInstance));
				}
			}
		}
		
		private void UpdateSortingLayer(FurnitureItemData furnitureData)
		{
			// FloorObject goes to the FloorObject layer, Rug and Wall go to the Rug layer, and
			// every other type goes to Default. This also undoes the UIFrontEffects layer used
			// during a drag.
			if (furnitureData.FurnitureType == FurnitureType.FloorObject)
			{ //Special handling for atomically placed objects like plants
				AI.Animator.SetSortingLayer("FloorObject");
			} else if (furnitureData.FurnitureType == FurnitureType.Rug || furnitureData.FurnitureType == FurnitureType.Wall)
			{
				AI.Animator.SetSortingLayer("Rug");
			} else
			{
				AI.Animator.SetSortingLayer("Default");
			}
		}

		public override void OnEndDrag(PointerEventData data)
		{
			// Outcomes are checked in this order: the recycle area opens a recycle prompt; an
			// invalid cell in the removal zone removes the item; a disallowed drop snaps back or
			// removes the item; otherwise the spot is saved. _firstDragFrame is reset even for
			// pans.
			if (EventSystem.current.currentSelectedGameObject == this.gameObject)
			{ //Selected, is a drop OWNED by us
				if ( _furnitureManager.IsFurnitureModeActive() )
				{
					var furnitureInstance = (FurnitureInstance)this.ItemInstance;
					var furnitureData = (FurnitureItemData)this.ItemInstance.Data;
					
					//Locked preview?
					var locked = _furnitureManager.CanAffordFurnitureFromData(furnitureData) == false;
					
					var isInPlacablePosition = IsInPlacablePosition();
					var isPurchasePreview = furnitureInstance.IsPurchasePreview;
					// A preview that can't be afforded fails placement even on a valid cell: a
					// valid cell plus a locked preview gives false, so the drop goes to the
					// revert-or-remove branch.
					var placeAllowed = isInPlacablePosition && (!isPurchasePreview || !locked);

					//Restore Sorting layer
					UpdateSortingLayer(furnitureData);
					
					//Removing unnecessary UI elements
					if (isPurchasePreview)
					{
						// A preview that can't be afforded opens the token purchase prompt, and
						// the price tag is removed whether or not it can be afforded.
						if (locked)
						{
							//Show a UI to guide player to shop
							_modalDialogueManager.CreatePurchaseMoreCurrencyPrompt(Currency.Tokens);
						}

						if (_priceTag != null)
						{
							// The tag's coroutines are stopped before its object is destroyed, and
							// the field is cleared.
							_priceTag.StopAllCoroutines();
							Destroy(_priceTag.gameObject);
							_priceTag = null;
						}
					}

					//Is this furniture in the recycle area?
					bool recycle = _recycleArea.IsPointInRecycleArea();
					
					if (isInPlacablePosition)
					{
						//Show shadow and refresh navigation
						SetShadowVisible(true);

						// An affordable preview on a valid cell asks for purchase confirmation;
						// its obstacle is turned on only when PurchaseFurnitureDismissHandler
						// accepts.
						if (isPurchasePreview)
						{
							if (locked == false)
							{
								var title = _localizationManager.GetString("DIALOGUE_PURCHASE_FURNITURE_TITLE");
								var description = _localizationManager.GetString("DIALOGUE_PURCHASE_FURNITURE_DESCRIPTION");
								var name = _localizationManager.GetString(furnitureData.Name);
								// The format arguments are the localized item name, then the cost.
								var formattedDescription = string.Format(description, name, furnitureData.Cost);
								_modalDialogueManager.CreateNotificationDialogue(title, formattedDescription, true, PurchaseFurnitureDismissHandler);
							}
						}
						else if (recycle == false)
						{
							// Owned furniture dropped on a valid cell outside the recycle area
							// becomes an obstacle at once and plays the drop sound.
							RefreshFurnitureNavigation(true);
							_audioManager.PlaySFX(AudioEvent.DropCustomisation);
						}

						_pickedUp = false;
					}

					// The recycle check comes before the validity checks, so a drop in the recycle
					// area always asks for confirmation, even on a valid cell.
					if (recycle)
					{
						var title = _localizationManager.GetString("DIALOGUE_RECYCLE_FURNITURE_TITLE");
						var description = _localizationManager.GetString("DIALOGUE_RECYCLE_FURNITURE_DESCRIPTION");
						var name = _localizationManager.GetString(furnitureData.Name);
						long recycleCostForFurniture = _furnitureManager.GetRecycleCostForFurniture(furnitureInstance.ItemID);
						var formattedDescription = string.Format(description, name, recycleCostForFurniture);
						_modalDialogueManager.CreateNotificationDialogue(title, formattedDescription, true, RecycleFurnitureDismissHandler);
					}
					else if (!isInPlacablePosition && IsInRemoveArea(data))
					{
						// An invalid cell with the pointer in the bottom zone deletes the item
						// without recycling.
						RemoveFurniture(false);
					}
					else if (placeAllowed == false)
					{
						//Revert to old predragging position
						if (furnitureInstance.HasPreDragPosition)
						{
							// Snapping back restores the position, tint, shadow and obstacle, and
							// marks the item placed again.
							SnapToOldPosition();
							AI.Animator.ResetRendererTint();
							SetShadowVisible(true);
							
							RefreshFurnitureNavigation(true);
							_audioManager.PlaySFX(AudioEvent.DropCustomisation);

							furnitureInstance.IsPlaced = true;
							_pickedUp = false;
						}
						else
						{ //No valid place to return, destroy
							// With no saved position there is nowhere to go back to, so the item
							// is removed.
							RemoveFurniture(false);
						}
					}
					else
					{ //Have valid, legal placement position
						// Saves this drop point, so later failed drags and declined recycles
						// return here.
						furnitureInstance.HasPreDragPosition = true;
						furnitureInstance.IsPlaced = true;
						furnitureInstance.preDraggingPositionX = this.transform.position.x;
						furnitureInstance.preDraggingPositionY = this.transform.position.y;
					}
					
					//Hide any visual indicators
					_recycleArea.Hide(false);

					if (OnPlaced != null)
					{
						// Listeners get placeAllowed, which is also false for items that were
						// reverted or removed.
						OnPlaced(this, new FurnitureEventArgs(furnitureInstance, placeAllowed));
					}
				}
			}
			else
			{ //Not selected, this must have been a pan!
				SwitchInputToCameraPanner(data);
			}

			//Reset state
			_firstDragFrame = true;
		}

		//Handler to deal with case when accepted
		private void PurchaseFurnitureDismissHandler(bool accepted)
		{
			// Accepting clears the preview flag before BuyFurniture and then turns the obstacle
			// on; declining removes the preview without recycling.
			if (accepted)
			{
				var furnitureInstance = (FurnitureInstance)this.ItemInstance;
				furnitureInstance.IsPurchasePreview = false;
				
				_furnitureManager.BuyFurniture(furnitureInstance);
				
				//Allow cat to walk on this
				RefreshFurnitureNavigation(true);
				
				_audioManager.PlaySFX(AudioEvent.DropCustomisation);
				_statsManager.SendEvent(TrackedEvent.AcquireFurniture);
                Debug.Log("Aquire event sent");
				
			}
			else
			{
				RemoveFurniture(false);
			}
		}
		
		private void RecycleFurnitureDismissHandler(bool accepted)
		{
			// Accepting removes the item with recycle set to true; declining reverts it the same
			// way a failed drop does, or removes it without recycling if no position was saved.
			var furnitureInstance = (FurnitureInstance)this.ItemInstance;
			if (accepted)
			{
				RemoveFurniture(true);
			}
			else
			{ //No, just yeet back to old position
				//Revert to old predragging position
				if (furnitureInstance.HasPreDragPosition)
				{
					SnapToOldPosition();
					AI.Animator.ResetRendererTint();
					SetShadowVisible(true);

					_audioManager.PlaySFX(AudioEvent.DropCustomisation);
					RefreshFurnitureNavigation(true);

					furnitureInstance.IsPlaced = true;
					_pickedUp = false;
				}
				else
				{ //No valid place to return, destroy
					RemoveFurniture(false);
				}
			}
		}
		
		/**
		 * Whether this furniture can be placed in current position
		 */
		private bool IsInPlacablePosition()
		{
			var furnitureType = ((FurnitureItemData)ItemInstance.Data).FurnitureType;
			// Validity comes from the obstacle, which checks the current (snapped) location for
			// this furniture type.
			return NavigationObstacle.CanCreateActiveObstacleAtCurrentLocation(furnitureType);
		}
		
		/**
		 * Check if the given point is in the removal zone at the bottom of the screen
		 */
		private bool IsInRemoveArea(PointerEventData data)
		{
			// Screen y starts at the bottom, so y=80 is inside the 120-pixel zone and y=200 is
			// not.
			float posY = data.position.y;
			return posY < RemovalZone;
		}
		
		private void RemoveFurniture(bool recycle = false)
		{   //Mark our furniture for removal
			(this.ItemInstance as FurnitureInstance).HasPreDragPosition = false;

			// Clearing the selection when it is this object also calls OnDeselect and hides the
			// box before FurnitureManager removes the instance.
			if (EventSystem.current.currentSelectedGameObject == this.gameObject)
			{
				EventSystem.current.SetSelectedGameObject(null);
			}
			
			_furnitureManager.RemoveFurniture((FurnitureInstance)this.ItemInstance, recycle);
		}
		
		#endregion
		
		/**
		 * Pretend we are dragging from a menu, but anchors the furniture under fingers
		 */
		public void PickUp(PointerEventData data, UI.CustomScrollRect.FurnitureCard card)
		{
			// Selects the item, moves it under the pointer and sets data.pointerDrag, so the drag
			// in progress sends OnDrag and OnEndDrag to this item instead of the menu card. The
			// snap uses the card's grid size.
			EventSystem.current.SetSelectedGameObject(this.gameObject);
			_pickedUp = true;
			
			//Map from screen coordinates to global space
			Vector3 newPosition = Camera.main.ScreenToWorldPoint(data.position);

			JumpToPoint(newPosition);
			
			//Hook into drag
			data.pointerDrag = this.gameObject;

			SnapToGrid.Snap(card._referencedFurnitureData.GridSizeX, card._referencedFurnitureData.GridSizeY);

			if (OnPickedUp != null)
			{
				OnPickedUp(this, new FurnitureEventArgs(this.ItemInstance as FurnitureInstance));
			}
		}

		#region Furniture
		/**
		 * This function is used to preview all traversable spot for this furniture
		 */
		public void ShowGridForThisFurniture()
		{	
			// Walls show the wall grid; every other type shows the floor grid.
			FurnitureArea area = FurnitureArea.Floor;

			var furnitureData = (FurnitureItemData) ItemInstance.Data;
			if (furnitureData.FurnitureType == FurnitureType.Wall)
			{
				area = FurnitureArea.Wall;
			}
			
			_navigationManager.SetGridVisible(true, area);
		}

		private void SnapToOldPosition()
		{
			// The pre-drag coordinates come from the instance, written in OnSelect and after each
			// valid drop.
			JumpToPoint(new Vector3((this.ItemInstance as FurnitureInstance).preDraggingPositionX, (this.ItemInstance as FurnitureInstance).preDraggingPositionY), true);
		}

		/**
		 * Instantly move the furniture to a new global position, with optional smoothing
		 */
		public void JumpToPoint(Vector2 point, bool smooth = false)
		{
			if (smooth)
			{
				this.transform.position = point;
			}
			else
			{
				this.transform.position = point;
			}
		}
		#endregion

		#region Components
		/**
		 * Load the sprite resource if not already loaded
		 */
		public virtual void LoadResource()
		{
			// The sprite is set first because GenerateHitbox reads the renderer size. Rugs get the
			// Rug layer and no shadow, walls get neither, and other types get a shadow, which
			// FloorObjects also move down. Navigation turns on last unless the item is picked up.
			var furnitureData = (FurnitureItemData)ItemInstance.Data;
			((FurnitureAnimator)AI.Animator).SetFurnitureSprite(furnitureData);
			
			GenerateHitbox();
			ResizeSelectionBox();
			
			if (furnitureData.FurnitureType == FurnitureType.Rug)
			{
				AI.Animator.SetSortingLayer("Rug");
			} else if (furnitureData.FurnitureType != FurnitureType.Wall)
			{
				//Regular furnitures
				GenerateShadow();
			}

			if (furnitureData.FurnitureType == FurnitureType.FloorObject)
			{ //This is a special condition which generates the shadow behind the actual sprite, not above...
				AI.Animator.SetSortingLayer("FloorObject");
				MoveShadow();
			}
			
			RefreshNavigationStatusForLoadedFurniture();
		}
		
		/**
		 * Unload the resource
		 */
		public override void UnloadResource()
		{
			((FurnitureAnimator)AI.Animator).UnsetRendererSprite();
		}

		/**
		 * Offsets shadow so it looks like it's under the furniture(Floorobjects only respond to mouse below the sprite)
		 */
		private void MoveShadow()
		{
			// Moves the shadow down by one eighth of the renderer height; a sprite 2 units tall
			// moves it 0.25.
			Vector2 shadowPosition = _shadow.transform.position;
			shadowPosition.y -= AI.Animator.GetRendererSize().y / 8;
			_shadow.transform.position = shadowPosition;
		}
		
		/**
		 * Change the preview image's scale to match the furniture it's attached to
		 */
		public void ResizeSelectionBox()
		{
			var collider = GetComponent<BoxCollider2D>();
			_selectionSprite.size = collider.size + SelectionBoxMargin;
		}
		#endregion

		/**
		 * Setup hitbox data based on animator size, two step procedure
		 */
		public virtual void GenerateHitbox()
		{
			// The collider size comes from NavigationObstacle for the grid footprint. The renderer
			// offset is renderHeight/2 - hitboxHeight/2 + cellSize/4, so a render height of 2,
			// hitbox height of 0.5 and cell size of 1 give 1 - 0.25 + 0.25 = 1.0.
			var furnitureData = (FurnitureItemData)ItemInstance.Data;
			Vector2 renderSize = AI.Animator.GetRendererSize();
			var collider = GetComponent<BoxCollider2D>();
			
			int gridX = furnitureData.GridSizeX;
			int gridY = furnitureData.GridSizeY;
			
			//Setup hitbox information
			NavigationObstacle.SetupHitboxInfo(gridX, gridY);
			
			//Update collider accordingly
			collider.size = NavigationObstacle.GetHitboxSize();
			var hitboxSize = collider.size;

			//Pad the bottom of the animator so it matches the centered hightbox but still looks aligned
			var targetGridBounds = _navigationManager.GetCellSize();
			var half = renderSize.y / 2.0f;
			
			_rendererOffset = new Vector2(0f, (half - (hitboxSize.y / 2.0f)) + (targetGridBounds / 4.0f));
			AI.Animator.SetAnimatorOffset(_rendererOffset);
		}
		
		/**
		 * Enable/Disable collider
		 */
		public void SetColliderActive(bool active)
		{
			var collider = GetComponent<BoxCollider2D>();
			collider.enabled = active;
		}

		#region Change Detection
		/**
		 * If this is the loading process instead of just modifying existing structure
		 */
		public void RefreshNavigationStatusForLoadedFurniture()
		{
			// Skipped while picked up, so an item being dragged does not become an obstacle when
			// it loads.
			if (_pickedUp == false)
			{
				RefreshFurnitureNavigation(true);
			}
		}

		public void RefreshFurnitureNavigation(bool placed)
		{
			//Refresh empty position list
			var furnitureType = ((FurnitureItemData)ItemInstance.Data).FurnitureType;
			// Only Normal, FloorObject and Wall types toggle an obstacle; any other type, such as
			// Rug, never blocks the grid.
			if (furnitureType == FurnitureType.Normal ||
			    furnitureType == FurnitureType.FloorObject ||
			    furnitureType == FurnitureType.Wall)
			{
				NavigationObstacle.SetObstacleActive(placed);
			}
		}
		#endregion
		
		public class Factory : Zenject.Factory<FurnitureBehaviour>
		{
			public FurnitureBehaviour Create (FurnitureInstance furnitureInstance)
			{
				// base.Create goes through Zenject, so Initialise has run before the instance is
				// bound.
				FurnitureBehaviour result = base.Create();
				result.InitializeWithInstance(furnitureInstance);
				
				return result;
			}
		}
	}
}
