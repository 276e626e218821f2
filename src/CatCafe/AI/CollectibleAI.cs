/*
 * Runs a collectible dropped into the world, from its first appearance to its removal. After
 * injection and Setup, InitializeAI subscribes the behaviour to furniture and snapshot mode
 * events, picks the icon sprite, and then does one of three things: it starts the bubble path,
 * restores a saved table placement, or floats the collectible. Heart collectibles with customer
 * components also get a note panel on the collectable canvas, and their float carries on to a
 * random point on a nearby table or drops below. Collect removes the instance from the world,
 * credits currency through the inventory and runs a tween that flies the icon to a UI target
 * before destroying it. Table placement is stored on the instance (TableToSitOnID, offsets,
 * NoTable, sorting fields) so it can be applied again later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CatCafe.Animators;
using CatCafe.Behaviours;
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Interfaces;
using CatCafe.Managers;
using CatCafe.UI.Canvases;
using CatCafe.UI.Delivery;
using DG.Tweening;
using Firebase.Analytics;
using UnityEngine;
using Zenject;

namespace CatCafe.AI
{
	public class CollectibleAI : AIBase
	{
		private InventoryManager _inventoryManager;

		private WorldManager _worldManager;

		private ResourceManager _resourceManager;

		private CollectibleManager _collectibleManager;

		private DataManager _dataManager;

		private AudioManager _audioManager;

		private CurrencyFeedbackManager _currencyFeedbackManager;

		private CatManager _catManager;

		private CollectibleBehaviour _collectibleBehaviour;

		private CollectibleInstance _collectibleInstance;

		private FurnitureManager _furnitureManager;

		private HintsManager _hintmanager;

		private CustomerNote.Factory _heartCollectableFactory;

		private CollectableCanvas _collectableCanvas;

		private DeliveryFeedback _deliveryFeedback;

		private SnapshotModeManager _snapshotModeManager;

		private IGEventManager _igEventManager;

		/// <summary>
		/// When true, Float skips the rise and the move to a table and collects at once. When
		/// false, heart collectibles are carried to a table and wait for Collect to be called.
		/// </summary>
		public bool ShouldAutoCollect;

		/// <summary>
		/// Together with FreshThisSession, this selects the InitializeAI branch that puts the
		/// collectible back on its saved table instead of animating it.
		/// </summary>
		public bool CreatedFromSave;

		public float BubbleXDistance = 0.5f;

		/// <summary>
		/// The note panel is created only for heart collectibles that have customer components. It
		/// follows the collectible while it floats and plays the collection animation in place of
		/// the standard effect.
		/// </summary>
		private CustomerNote _panel;

		/// <summary>
		/// Receipt from the latest ModifyCurrency call, handed to the currency feedback at the end
		/// of the collection tween.
		/// </summary>
		private TransactionReceiptInstance _transactionReceipt;

		[Inject]
		public void Initialise(CollectibleManager collectibleManager, InventoryManager inventoryManager, WorldManager worldManager, ResourceManager resourceManager, FurnitureManager furnitureManager, DataManager dataManager, AudioManager audioManager, HintsManager hintManager, CurrencyFeedbackManager currencyFeedbackManager, CatManager catManager, CustomerNote.Factory heartCollectableFactory, CollectableCanvas collectableCanvas, DeliveryFeedback deliveryFeedback, SnapshotModeManager snapshotModeManager, IGEventManager igEventManager)
		{
			_collectibleManager = collectibleManager;
			_inventoryManager = inventoryManager;
			_worldManager = worldManager;
			_resourceManager = resourceManager;
			_furnitureManager = furnitureManager;
			_dataManager = dataManager;
			_hintmanager = hintManager;
			_audioManager = audioManager;
			_currencyFeedbackManager = currencyFeedbackManager;
			_catManager = catManager;
			_heartCollectableFactory = heartCollectableFactory;
			_collectableCanvas = collectableCanvas;
			_deliveryFeedback = deliveryFeedback;
			_snapshotModeManager = snapshotModeManager;
			_igEventManager = igEventManager;
		}

		/// <summary>
		/// Must run before InitializeAI. The instance and the typed behaviour used by every other
		/// method are read from the behaviour passed here.
		/// </summary>
		public void Setup(bool shouldAutoCollect, CollectibleBehaviour behaviour, AnimatorBase animator)
		{
			ShouldAutoCollect = shouldAutoCollect;
			Behaviour = behaviour;
			Animator = animator;
			_collectibleInstance = behaviour.CollectibleInstance;
			_collectibleBehaviour = Behaviour as CollectibleBehaviour;
		}

		public override void Tick(float deltaTime)
		{
		}

		public void InitializeAI(bool instant = false)
		{
			// Unsubscribe removes these same three handlers, so the two lists must stay matched.
			_furnitureManager.OnFurnitureModeSet += Behaviour.HandleFurnitureModeSet;
			_snapshotModeManager.OnSnapshotModeEntered += Behaviour.HandleSnapshotModeEntered;
			_snapshotModeManager.OnSnapshotModeExited += Behaviour.HandleSnapshotModeExited;
			// The null check on _panel keeps a repeated InitializeAI from creating a second note
			// for the same collectible.
			if (_collectibleInstance.Currency == Currency.Hearts && _collectibleBehaviour.CollectibleInstance.CustomerComponents != null && (_panel == null))
			{
				_panel = _heartCollectableFactory.Create(_collectibleBehaviour.CollectibleInstance);
				_panel.transform.SetParent(_collectableCanvas.transform);
				_panel.transform.localScale = Vector3.one;
				_panel.transform.position = _collectibleBehaviour.transform.position;
				_collectibleManager.AddNewNoteToList(_panel);
				_panel.SetupNote(instant);
			}
			// Instant setup or an icon lock leaves the icon untouched. Otherwise the icon is
			// hidden until a sprite arrives, and UpdateBehaviourSprite shows it again, including
			// when the async item lookup calls back later.
			if (!instant && !_collectibleBehaviour.IconLock)
			{
				_collectibleBehaviour._itemIcon.gameObject.SetActive(value: false);
				if (_collectibleInstance.Reward == string.Empty)
				{
					Currency currencyProduced = _collectibleInstance.Currency;
					if (_collectibleInstance.CustomerComponents != null)
					{
						UpdateBehaviourSprite(_resourceManager.GetSpriteFromCurrency("Note_Card"));
					}
					else
					{
						UpdateBehaviourSprite(_resourceManager.GetSpriteFromCurrency(currencyProduced));
					}
				}
				else
				{
					_resourceManager.GetSpriteFromUpgradeItemIDAsync(_collectibleInstance.Reward, UpdateBehaviourSprite);
				}
			}
			// Picks one of two currency values, depending on the kitten-mode flag in the first
			// misc config row. A collectible of that currency that is not auto-collected takes the
			// bubble path and triggers soft guidance instead of floating.
			Currency currency = (Currency)((_dataManager.MiscConfigDB.Items[0].KittenModeEnabled == 1) ? 4 : 2);
			if (_collectibleInstance.Currency == currency && !ShouldAutoCollect)
			{
				_collectibleBehaviour.StartCoroutine(BubbleFloat(autoCollect: false));
				_hintmanager.SoftGuidance.TryShow();
			}
			else if (CreatedFromSave && !_collectibleInstance.FreshThisSession)
			{
				// If the saved table no longer exists, nothing here moves the collectible; it
				// keeps whatever position it already has.
				if (GetTableFromID() != null)
				{
					_collectibleInstance.TableToSitOnID = _worldManager.GetAllFurnitureInWorld().Where((FurnitureInstance i) => i.InstanceID == GetTableFromID().InstanceID).FirstOrDefault().InstanceID;
					SetSortingOrderAndLayer(GetTableFromID());
					SetPositionToTable();
				}
			}
			else
			{
				// Newly spawned collectibles, or those not restored from a save, are animated by
				// Float.
				_collectibleBehaviour.StartCoroutine(Float(ShouldAutoCollect));
			}
			// Applies the furniture and snapshot modes already in effect, because the subscribed
			// events only report later changes.
			_collectibleBehaviour.HandleFurnitureModeSet(_furnitureManager.IsFurnitureModeActive());
			if (_snapshotModeManager.SnapshotModeIsActive)
			{
				_collectibleBehaviour.HandleSnapshotModeEntered();
			}
		}

		/// <summary>
		/// Moves with SmoothDamp (smooth time 0.1, max speed 10) until within 0.01 units of each
		/// target. It first rises 2 units; hearts then travel on to a table point. It waits one
		/// second before collecting when autoCollect is set.
		/// </summary>
		private IEnumerator Float(bool autoCollect)
		{
			Vector2 currentPoint = _collectibleBehaviour.transform.position;
			Vector2 currentVelocity = Vector2.zero;
			// Checks the field rather than the parameter. InitializeAI passes the field, so both
			// agree on that path.
			if (!ShouldAutoCollect)
			{
				Vector2 targetPoint = currentPoint + new Vector2(0f, 2f);
				while (((Vector2)_collectibleBehaviour.transform.position - targetPoint).magnitude > 0.01f)
				{
					_collectibleBehaviour.transform.position = Vector2.SmoothDamp(_collectibleBehaviour.transform.position, targetPoint, ref currentVelocity, 0.1f, 10f, Time.deltaTime);
					yield return 0;
				}
				if (_collectibleBehaviour.CollectibleInstance.Currency == Currency.Hearts)
				{
					currentPoint = _collectibleBehaviour.transform.position;
					// Sets floor sorting and clears FreshThisSession first.
					// GetTargetCardTablePoint overrides the sorting when it finds a table.
					SetSortingOrderAndLayer();
					targetPoint = GetTargetCardTablePoint();
					float minViewportYPos = 0.28f;
					// Keeps the note on screen: a target below viewport height 0.28 is raised to
					// the world y at viewport 0.28. For example, a target at viewport y 0.1 is
					// lifted to that line.
					if (Camera.main.WorldToViewportPoint(targetPoint).y < minViewportYPos)
					{
						targetPoint.y = Camera.main.ViewportToWorldPoint(new Vector2(0f, minViewportYPos)).y;
					}
					while (((Vector2)_collectibleBehaviour.transform.position - targetPoint).magnitude > 0.01f)
					{
						_collectibleBehaviour.transform.position = Vector2.SmoothDamp(_collectibleBehaviour.transform.position, targetPoint, ref currentVelocity, 0.1f, 10f, Time.deltaTime);
						if (_panel != null)
						{
							_panel.transform.position = _collectibleBehaviour.transform.position;
						}
						yield return 0;
					}
				}
				yield return new WaitForSeconds(1f);
			}
			if (autoCollect)
			{
				Collect(_collectibleBehaviour);
			}
		}

		private IEnumerator BubbleFloat(bool autoCollect)
		{
			yield return 0;
		}

		public void UpdateBehaviourSprite(Sprite sprite)
		{
			_collectibleBehaviour._itemIcon.gameObject.SetActive(value: true);
			_collectibleBehaviour.UpdateContents(sprite);
		}

		/// <summary>
		/// Disabling colliders stops the behaviour from taking collider input while the effect
		/// plays. The instance has already left the world lists by then.
		/// </summary>
		public void Collect(CollectibleBehaviour behaviour)
		{
			behaviour.FireCollectFeedback();
			_worldManager.RemoveCollectibleFromWorld(behaviour.CollectibleInstance);
			behaviour.SetCollidersActive(active: false);
			if (_collectibleInstance.Currency == Currency.Hearts)
			{
				// Hearts without customer components are credited to the owning cat's total and to
				// the inventory at face value, with no event modifier. Notes change no currency
				// here and leave the effect to the panel.
				if (behaviour.CollectibleInstance.CustomerComponents == null)
				{
					if (_collectibleInstance.CatID != null)
					{
						CatInstance catInstance = _worldManager.GetAllCats().Where((CatInstance i) => i.ItemID == _collectibleInstance.CatID).FirstOrDefault();
						catInstance.IncrementTotalHeartsEarned(_collectibleInstance.CurrencyAmount);
						_catManager.OnCatUpgradeStatusChanged(_catManager.CatsAreAvailableForUpgrade());
					}
					_transactionReceipt = _inventoryManager.ModifyCurrency(_collectibleInstance.Currency, _collectibleInstance.CurrencyAmount, true);
					DoCollectionEffect(behaviour);
				}
				else
				{
					DoHeartCollectionEffect(behaviour);
					_collectableCanvas.UpdateOrderOfChildren();
				}
			}
			else
			{
				if (!_collectibleInstance.IsFake && _collectibleInstance.Reward == string.Empty)
				{
					// The event modifier multiplies the credited amount; for example, 5 coins with
					// a modifier of 2 credit 10.
					long modifierForCurrency = _igEventManager.GetModifierForCurrency(_collectibleInstance.Currency);
					// Fake and item-reward collectibles still play the full effect, but they never
					// change the inventory's currencies.
					_transactionReceipt = _inventoryManager.ModifyCurrency(_collectibleInstance.Currency, _collectibleInstance.CurrencyAmount * modifierForCurrency, true);
				}
				DoCollectionEffect(behaviour);
			}
		}

		/// <summary>
		/// Maps the currency to a UI object name, a particle colour and a sound; unlisted
		/// currencies fall to the default case. Hearts also mark the delivery feedback as running.
		/// </summary>
		private void DoCollectionEffect(CollectibleBehaviour behaviour)
		{
			AudioEvent sfxToFire;
			string icon = "HeartsImage";
			Color particleColor = Color.white;
			switch (behaviour.CollectibleInstance.Currency)
			{
			case Currency.Hearts:
				icon = "HeartsImage";
				_deliveryFeedback.RunningFeedback = true;
				particleColor = new Color(1f, 0.57f, 0.15f);
				sfxToFire = AudioEvent.NONE;
				break;
			case Currency.KittenCurrency:
				icon = "KittenEventBarHolder";
				particleColor = Color.yellow;
				sfxToFire = AudioEvent.CollectSC;
				break;
			case Currency.Tokens:
				icon = "TokensImage";
				particleColor = new Color(0.39f, 0.64f, 0.84f);
				sfxToFire = AudioEvent.CollectTokens;
				break;
			case Currency.SC:
				icon = "SCImage";
				particleColor = Color.yellow;
				sfxToFire = AudioEvent.CollectSC;
				break;
			case Currency.HC:
				icon = "HCImage";
				particleColor = Color.green;
				sfxToFire = AudioEvent.CollectHC;
				break;
			case Currency.XP:
				icon = "XPBarBG";
				particleColor = Color.yellow;
				sfxToFire = AudioEvent.CollectXP;
				break;
			default:
				icon = "CatInventoryButton";
				particleColor = Color.magenta;
				sfxToFire = AudioEvent.NONE;
				break;
			}
			// GameObject.Find looks the target up by name each time, so an active object with
			// exactly that name must exist in the scene.
			Transform destination = GameObject.Find(icon).transform;
			// Uses the same modifier as the credit, so 5 with a modifier of 2 displays "10".
			long shownAmount = _collectibleBehaviour.CollectibleInstance.CurrencyAmount * _igEventManager.GetModifierForCurrency(_collectibleBehaviour.CollectibleInstance.Currency);
			_collectibleBehaviour.SetAmountText(shownAmount.ToString());
			_collectibleBehaviour.SetParticleSystemColor(particleColor);
			// Timeline: tap effect and sound at the start, 0.25s pause, a 0.75-unit rise over
			// 0.5s, a switch to the front effects layer with the amount shown if positive, a 1s
			// hold, the amount hidden, then a 0.5s flight to the target while shrinking to half
			// scale. The sequence lasts about 2.25s in all.
			DOTween.Sequence().OnStart(delegate
			{
				_collectibleBehaviour.FireTapEffect();
				_audioManager.PlaySFX(sfxToFire);
			}).AppendInterval(0.25f)
				.Append(_collectibleBehaviour.transform.DOBlendableMoveBy(new Vector3(0f, 0.75f, 0f), 0.5f).SetEase(Ease.OutBack))
				.AppendCallback(delegate
				{
					_collectibleBehaviour.gameObject.GetComponentInChildren<SpriteRenderer>().sortingLayerName = "UIFrontEffects";
					if (_collectibleInstance.CurrencyAmount > 0)
					{
						_collectibleBehaviour.SetAmountTextActive(active: true);
					}
				})
				.AppendInterval(1f)
				.AppendCallback(delegate
				{
					_collectibleBehaviour.SetAmountTextActive(active: false);
				})
				.Append(_collectibleBehaviour.transform.DOMoveX(destination.position.x, 0.5f).SetEase(Ease.OutCubic))
				.Join(_collectibleBehaviour.transform.DOMoveY(destination.position.y, 0.5f).SetEase(Ease.InSine))
				.Join(_collectibleBehaviour.transform.DOScale(0.5f, 0.5f).SetEase(Ease.InCubic))
				.AppendCallback(delegate
				{
					if (_collectibleInstance.Reward == string.Empty)
					{
						_currencyFeedbackManager.OnCurrencyFeedback(_transactionReceipt);
					}
					// The object is destroyed only after the flight, so the behaviour must stay
					// alive for the whole sequence.
					UnityEngine.Object.Destroy(behaviour.gameObject);
				});
		}

		private void DoHeartCollectionEffect(CollectibleBehaviour behaviour)
		{
			// The behaviour is destroyed at once; the panel, if present, plays the visible
			// collection using the instance data.
			UnityEngine.Object.Destroy(behaviour.gameObject);
			if (_panel != null)
			{
				_panel.DoCollectionAnimation(_collectibleInstance);
			}
		}

		public override void Unsubscribe()
		{
			_furnitureManager.OnFurnitureModeSet -= Behaviour.HandleFurnitureModeSet;
			_snapshotModeManager.OnSnapshotModeEntered -= Behaviour.HandleSnapshotModeEntered;
			_snapshotModeManager.OnSnapshotModeExited -= Behaviour.HandleSnapshotModeExited;
		}

		/// <summary>
		/// Finds Base-type tables within 6 units of the collectible and picks the closest. It
		/// stores a random offset inside that table's bounds, so a table at x 3 with bounds -1..1
		/// and a roll of 0.4 gives x 3.4. With no table in range, the point is 2.5 units below the
		/// collectible.
		/// </summary>
		private Vector2 GetTargetCardTablePoint()
		{
			float maxDistanceFromTableToJustUseFloor = 6f;
			List<FurnitureInstance> list = (from i in _worldManager.GetAllFurnitureInWorld()
				where ((FurnitureItemData)i.Data).FurnitureType == FurnitureType.Base && ((FurnitureItemData)i.Data).IsTable && Vector2.Distance(i.Behaviour.transform.position, _collectibleBehaviour.transform.position) < maxDistanceFromTableToJustUseFloor
				select i).ToList();
			Vector2 vector = _collectibleBehaviour.transform.position;
			if (list.Count() > 0)
			{
				FurnitureInstance furnitureInstance = FindClosestTable(list);
				_collectibleInstance.TableToSitOnID = furnitureInstance.InstanceID;
				_collectibleInstance.NoTable = false;
				SetSortingOrderAndLayer(furnitureInstance);
				FurnitureItemData furnitureItemData = (FurnitureItemData)furnitureInstance.Data;
				vector = furnitureInstance.Behaviour.transform.position;
				_collectibleInstance.offsetOnTableX = UnityEngine.Random.Range(furnitureItemData.BottomLeftX, furnitureItemData.TopRightX);
				_collectibleInstance.offsetOnTableY = UnityEngine.Random.Range(furnitureItemData.BottomLeftY, furnitureItemData.TopRightY);
				vector.x += _collectibleInstance.offsetOnTableX;
				vector.y += _collectibleInstance.offsetOnTableY;
				return vector;
			}
			float noTableOffsetY = -2.5f;
			vector.y += noTableOffsetY;
			return vector;
		}

		/// <summary>
		/// Always clears FreshThisSession. With no table, or a table without a behaviour, the icon
		/// goes to the floor layer. Otherwise it takes the table renderer's layer and sits one
		/// order above it, so a table at order 12 puts the icon at 13.
		/// </summary>
		public void SetSortingOrderAndLayer(FurnitureInstance tableToFollow = null)
		{
			_collectibleInstance.FreshThisSession = false;
			if (tableToFollow == null)
			{
				_collectibleInstance.SortingLayer = "FloorObject";
				(Behaviour as CollectibleBehaviour)._itemIcon.sortingLayerName = _collectibleInstance.SortingLayer;
				return;
			}
			if (tableToFollow.Behaviour == null)
			{
				_collectibleInstance.SortingLayer = "FloorObject";
				(Behaviour as CollectibleBehaviour)._itemIcon.sortingLayerName = _collectibleInstance.SortingLayer;
				return;
			}
			_collectibleInstance.SortingOrder = ((tableToFollow.Behaviour.AI.Animator as FurnitureAnimator).Renderer.sortingOrder + 1);
			(Behaviour as CollectibleBehaviour)._itemIcon.sortingOrder = _collectibleInstance.SortingOrder;
			_collectibleInstance.SortingLayer = (tableToFollow.Behaviour.AI.Animator as FurnitureAnimator).Renderer.sortingLayerName;
			(Behaviour as CollectibleBehaviour)._itemIcon.sortingLayerName = _collectibleInstance.SortingLayer;
		}

		/// <summary>
		/// Acts on leaving furniture mode, when tables may have moved or been removed. If the saved
		/// table is gone, GetTargetCardTablePoint picks a new one and stores its ID before the
		/// placement is applied again.
		/// </summary>
		public void HandleFurnitureModeForCustomerNotes(bool furnitureModeSet)
		{
			if (!furnitureModeSet && _collectibleInstance.Currency == Currency.Hearts && !ShouldAutoCollect && !_collectibleInstance.FreshThisSession)
			{
				if (GetTableFromID() == null)
				{
					Vector2 targetCardTablePoint = GetTargetCardTablePoint();
				}
				SetSortingOrderAndLayer(GetTableFromID());
				SetPositionToTable();
			}
		}

		/// <summary>
		/// Linear search over all world furniture; returns null when no instance ID matches.
		/// </summary>
		private FurnitureInstance GetTableFromID()
		{
			return _worldManager.GetAllFurnitureInWorld().Where((FurnitureInstance i) => i.InstanceID == _collectibleInstance.TableToSitOnID).FirstOrDefault();
		}

		/// <summary>
		/// A zero offset on either axis counts as no placement. The first such call drops the
		/// collectible 1 unit, sets NoTable and clears the table ID; later calls leave its position
		/// unchanged.
		/// </summary>
		public void SetPositionToTable()
		{
			_collectibleInstance.FreshThisSession = false;
			Vector2 position = Behaviour.transform.position;
			if (GetTableFromID() == null || _collectibleInstance.offsetOnTableX == 0f || _collectibleInstance.offsetOnTableY == 0f || Behaviour == null)
			{
				if (!_collectibleInstance.NoTable)
				{
					_collectibleInstance.NoTable = true;
					_collectibleInstance.TableToSitOnID = string.Empty;
					position.y--;
				}
			}
			else
			{
				// Offsets are relative to the table's current position, so a moved table carries
				// the collectible along.
				position = new Vector2(GetTableFromID().Behaviour.transform.position.x + _collectibleInstance.offsetOnTableX, GetTableFromID().Behaviour.transform.position.y + _collectibleInstance.offsetOnTableY);
			}
			Behaviour.transform.position = position;
		}

		/// <summary>
		/// Expects a non-empty list, which the caller checks. The strict less-than keeps the
		/// earlier table when two are at equal distance.
		/// </summary>
		private FurnitureInstance FindClosestTable(List<FurnitureInstance> allTables)
		{
			FurnitureInstance furnitureInstance = allTables[0];
			foreach (FurnitureInstance allTable in allTables)
			{
				if (Vector2.Distance(_collectibleBehaviour.transform.position, allTable.Behaviour.transform.position) < Vector2.Distance(_collectibleBehaviour.transform.position, furnitureInstance.Behaviour.transform.position))
				{
					furnitureInstance = allTable;
				}
			}
			return furnitureInstance;
		}

		/// <summary>
		/// Zenject factory, so instances are created through the container and receive Initialise
		/// injection.
		/// </summary>
		public class Factory : Factory<CollectibleAI>
		{
		}
	}
}
