/*
 * Shows the player's earned deliveries as a row of card slots, where each index holds either a
 * live DeliverySlot or an empty placeholder. Zenject supplies the dependencies through Initialise,
 * which also subscribes to the delivery manager's events. Those events, FCM status changes,
 * ShowMenu and AnimateOut all lead to RefreshPanel. RefreshPanel matches the slot arrays to the
 * world's earned deliveries, rebuilds the placeholders, moves baskets out of the extra FCM slots
 * when the player is not FCM, reorders the children, picks a layout and sets each card's view.
 * AnimateIn and AnimateOut slide the whole panel vertically with DOTween.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CatCafe.Events;
using CatCafe.Instances;
using CatCafe.Managers;
using CatCafe.UIControllers;
using DG.Tweening;
using Runaway.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CatCafe.UI.Delivery
{
	public class DeliveryContainer : UIBehaviour
	{
		private const int MAX_NUM_NON_FCM_SLOTS = 4;
		private const int MAX_NUM_SLOTS = 6;

		/// <summary>
		/// Unlocked slot count: 6 when the FCM manager reports the player as FCM, otherwise 4,
		/// including when no manager was injected.
		/// </summary>
		private int _maxSlots {
			get {
				return _FCMManager != null
					? _FCMManager.IsPlayerFCM() ? MAX_NUM_SLOTS : MAX_NUM_NON_FCM_SLOTS
						: MAX_NUM_NON_FCM_SLOTS;
			}
		}

		private AudioManager _audioManager;
		private DeliverySlot.Factory _deliverySlotFactory;
		private DeliverySlotPlaceHolder.Factory _deliverySlotPlaceHolderFactory;
		private DeliveryManager _deliveryManager;
		/// <summary>
		/// Both arrays are indexed by slot index and sized for every slot. The create methods keep
		/// at most one of them non-null at any index.
		/// </summary>
		private DeliverySlot[] _deliverySlots = new DeliverySlot[MAX_NUM_SLOTS];
		private DeliverySlotPlaceHolder[] _deliverySlotPlaceHolders = new DeliverySlotPlaceHolder[MAX_NUM_SLOTS];
		private Transform _deliverySlotHolder;
		private HappyHint _happyHint;
		private FCMManager _FCMManager;
		private WorldManager _worldManager;
		private RectTransform _middleRowBar;
		private Image _bottomRowBar;
		private GridLayoutGroup _slotHolder;
		private Text _titleText;

		/// <summary>
		/// Local y coordinates that AnimateIn and AnimateOut slide the panel between.
		/// </summary>
		public float OnScreenPosition = 175f;
		public float OffScreenPosition = -250f;
		public float AnimationSpeed = 5f;

		/// <summary>
		/// Child references are looked up before the event subscriptions, so a refresh raised by an
		/// event can use the layout fields.
		/// </summary>
		[Inject]
		public void Initialise(
			AudioManager audioManager,
			DeliverySlot.Factory deliverySlotFactory,
			DeliverySlotPlaceHolder.Factory deliverySlotPlaceHolderFactory,
			DeliveryManager deliveryManager,
			FCMManager fcmManager,
			WorldManager worldManager)
		{
			_audioManager = audioManager;
			_deliverySlotFactory = deliverySlotFactory;
			_deliverySlotPlaceHolderFactory = deliverySlotPlaceHolderFactory;
			_deliveryManager = deliveryManager;
			_FCMManager = fcmManager;
			_worldManager = worldManager;

			GetReferences();

			_deliveryManager.OnEarnedDeliveryOpened += _deliveryManager_OnEarnedDeliveryOpened;
			_deliveryManager.OnEarnedDeliveryStatusModified += _deliveryManager_OnEarnedDeliveryStatusModified;
		}

		private void _deliveryManager_OnEarnedDeliveryOpened(object sender, DeliveryEventArgs e)
		{
			RefreshPanel();
		}

		private void _deliveryManager_OnEarnedDeliveryStatusModified()
		{
			RefreshPanel();
		}

		private void Start()
		{
			SetTextColours();
			// Unsubscribed in OnDestroy, which checks for a null manager first.
			_FCMManager.OnFCMStatusChanged += OnFCMStatusChanged;
		}

		private void OnDestroy()
		{
			_deliveryManager.OnEarnedDeliveryOpened -= _deliveryManager_OnEarnedDeliveryOpened;
			_deliveryManager.OnEarnedDeliveryStatusModified -= _deliveryManager_OnEarnedDeliveryStatusModified;
			if (_FCMManager != null)
			{
				_FCMManager.OnFCMStatusChanged -= OnFCMStatusChanged;
			}
		}

		private void GetReferences()
		{
			_titleText = transform.SearchForNamedChild<Text>("BGandFraming/Title/TitleText");
			_happyHint = transform.SearchForNamedChild<HappyHint>("HappyHint");
			_middleRowBar = transform.SearchForNamedChild<RectTransform>("BGandFraming/RackMiddleBar");
			_bottomRowBar = transform.SearchForNamedChild<Image>("BGandFraming/RackBottomBar");
			_slotHolder = transform.SearchForNamedChild<GridLayoutGroup>("DeliverySlots/SlotHolder");
		}

		private void SetTextColours()
		{
			_titleText.color = ColourReference.GetColour(ColourEnum.BrownColourText);
		}

		/// <summary>
		/// Tighter grid spacing plus the bottom rack bar make room for the two extra slots. The
		/// middle bar sits 106 units higher than in the non-FCM layout.
		/// </summary>
		private void SetToFCMView()
		{
			_happyHint.gameObject.SetActive(false);
			_slotHolder.spacing = new Vector2(0, 110f);
			_middleRowBar.anchoredPosition = new Vector2(0, -492);
			_bottomRowBar.gameObject.SetActive(true);
		}

		/// <summary>
		/// Leaves the happy hint's active state as it is.
		/// </summary>
		private void SetToNonFCMView()
		{
			_slotHolder.spacing = new Vector2(0, 215f);
			_middleRowBar.anchoredPosition = new Vector2(0, -598f);
			_bottomRowBar.gameObject.SetActive(false);
		}

		/// <summary>
		/// Does nothing for an out-of-range index, an index beyond the unlocked count, or an index
		/// already holding a slot or placeholder.
		/// </summary>
		public void CreateDeliverySlotPlaceHolder(int slotIndex)
		{
			if (slotIndex >= _deliverySlotPlaceHolders.Length || slotIndex < 0)
			{
				return;
			}

			// Don't create additional placeholders for slots that exceed those unlocked to player
			if (slotIndex >= _maxSlots)
			{
				return;
			}

			if (_deliverySlotPlaceHolders[slotIndex] != null || _deliverySlots[slotIndex] != null)
			{
				return;
			}

			// The factory receives a 1-based number, so index 0 becomes placeholder 1.
			_deliverySlotPlaceHolders[slotIndex] = _deliverySlotPlaceHolderFactory.Create(slotIndex + 1);
			_deliverySlotPlaceHolders[slotIndex].transform.SetParent(_deliverySlotHolder, false);
			// The sibling index keeps each child's position in the grid equal to its array index.
			_deliverySlotPlaceHolders[slotIndex].transform.SetSiblingIndex(slotIndex);
			_deliverySlotPlaceHolders[slotIndex].transform.localScale = Vector3.one;
		}

		/// <summary>
		/// Places the card at the instance's own SlotIndex and replaces any placeholder there. A
		/// second instance with an occupied index is silently ignored.
		/// </summary>
		public void CreateDeliverySlot(DeliveryInstance deliveryInstance)
		{
			if (deliveryInstance.DeliveryItemData == null)
			{
				Debug.Log("Trying to create delivery slot with no data");
				return;
			}

			var slotIndex = deliveryInstance.SlotIndex;

			if (slotIndex >= _deliverySlots.Length || slotIndex < 0)
			{
				return;
			}

			if (_deliverySlots[slotIndex] != null)
			{
				return;
			}

			if (_deliverySlotPlaceHolders[slotIndex] != null)
			{
				GameObject.Destroy(_deliverySlotPlaceHolders[slotIndex].gameObject);
			}

			_deliverySlotPlaceHolders[slotIndex] = null;
			_deliverySlots[slotIndex] = _deliverySlotFactory.Create(deliveryInstance);
			_deliverySlots[slotIndex].transform.SetParent(_deliverySlotHolder, false);
			_deliverySlots[slotIndex].transform.SetSiblingIndex(slotIndex);
			_deliverySlots[slotIndex].transform.localScale = Vector3.one;
			deliveryInstance.SlotIndex = slotIndex;
		}

		/// <summary>
		/// After the card is destroyed, a placeholder backfills the index for indices 0 to 3
		/// always, and for 4 and 5 only while the player is FCM. For example, removing index 5 for
		/// a non-FCM player leaves that position empty.
		/// </summary>
		public void RemoveDeliverySlot(int slotIndex)
		{
			if (slotIndex >= _deliverySlots.Length || slotIndex < 0)
			{
				return;
			}

			if (_deliverySlots[slotIndex] == null)
			{
				return;
			}

			GameObject.Destroy(_deliverySlots[slotIndex].gameObject);
			_deliverySlots[slotIndex] = null;

			if (slotIndex >= MAX_NUM_NON_FCM_SLOTS)
			{
				if (_FCMManager.IsPlayerFCM())
				{
					CreateDeliverySlotPlaceHolder(slotIndex);
				}
			}
			else
			{
				CreateDeliverySlotPlaceHolder(slotIndex);
			}
		}

		public void RemovePlaceholder(int index)
		{
			if (index >= _deliverySlotPlaceHolders.Length || index < 0)
			{
				return;
			}

			if (_deliverySlotPlaceHolders[index] != null)
			{
				GameObject.Destroy(_deliverySlotPlaceHolders[index].gameObject);
				_deliverySlotPlaceHolders[index] = null;
			}
		}

		/// <summary>
		/// The order matters. The holder is looked up first because the create methods parent to
		/// it. Stale cards go before new ones are added. All placeholders are then rebuilt up to
		/// the current unlocked count. Shuffling runs after that, so moved baskets replace
		/// placeholders.
		/// </summary>
		public override void RefreshPanel()
		{
			base.RefreshPanel();

			_deliverySlotHolder = transform.SearchForNamedChild("DeliverySlots/SlotHolder");

			List<DeliveryInstance> deliveries = _worldManager.GetAllEarnedDeliveries().ToList();

			for (int i = 0; i < _deliverySlots.Length; i++)
			{
				// A card whose delivery is no longer among the earned ones is removed, and an
				// FCM-range index gets no placeholder unless the player is FCM.
				if (_deliverySlots[i] != null && !deliveries.Contains(_deliverySlots[i].DeliveryInstance))
				{
					RemoveDeliverySlot(i);
				}
			}

			foreach (var delivery in deliveries)
			{
				CreateDeliverySlot(delivery);
			}

			for (int i = 0; i < _deliverySlotPlaceHolders.Length; i++)
			{
				RemovePlaceholder(i);
			}

			int endSlot = _FCMManager.IsPlayerFCM() ? MAX_NUM_SLOTS : MAX_NUM_NON_FCM_SLOTS;

			for (int i = 0; i < endSlot; i++)
			{
				CreateDeliverySlotPlaceHolder(i);
			}

			//if the player isn't in FCM, then try to shuffle any baskets that may exist in the FCM spots but not the non- FCM
			if (!_FCMManager.IsPlayerFCM())
			{
				TryShuffleDownExcessBaskets();
			}

			OrderSlots();

			// The non-FCM layout is applied first and then overridden. A basket that could not be
			// shuffled down still forces the FCM layout.
			SetToNonFCMView();

			if (_FCMManager.IsPlayerFCM() || DeliveryIsInFCMSlot())
			{
				SetToFCMView();
			}

			UpdateDeliverySlots();
		}

		/// <summary>
		/// Orders the slots in the holder.
		/// </summary>
		private void OrderSlots()
		{
			// Runs after shuffling, which can create cards out of index order.
			for (int i = 0; i < _deliverySlots.Length; i++)
			{
				if (_deliverySlots[i] != null)
				{
					_deliverySlots[i].transform.SetSiblingIndex(i);
				}
			}

			for (int i = 0; i < _deliverySlotPlaceHolders.Length; i++)
			{
				if (_deliverySlotPlaceHolders[i] != null)
				{
					_deliverySlotPlaceHolders[i].transform.SetSiblingIndex(i);
				}
			}
		}

		/// <summary>
		/// Random.Range with ints excludes the upper bound, so every hint value can be chosen with
		/// equal chance.
		/// </summary>
		public void UpdateHappyHint()
		{
			var values = (Enums.HappyHintEnum[]) Enum.GetValues(typeof(Enums.HappyHintEnum));
			var selected = values[UnityEngine.Random.Range(0, values.Length)];
			_happyHint.SetHintType(selected);
		}

		/// <summary>
		/// The panel snaps off-screen before the 0.5 s tween starts. The 0.5 s wait matches the
		/// tween, so a caller yielding on this resumes once the slide ends.
		/// </summary>
		public IEnumerator AnimateIn()
		{
			_audioManager.PlaySFX(Enums.AudioEvent.SlideInLong);

			transform.localPosition = new Vector2(transform.localPosition.x, OffScreenPosition);

			transform.DOLocalMove(new Vector2(transform.localPosition.x, OnScreenPosition), 0.5f)
				.SetEase(Ease.OutCirc);

			yield return new WaitForSeconds(0.5f);
		}

		/// <summary>
		/// The controller is hidden only after the slide-out wait, so the panel stays visible while
		/// it moves.
		/// </summary>
		public IEnumerator AnimateOut(DeliveryController deliveryController)
		{
			RefreshPanel();

			_audioManager.PlaySFX(Enums.AudioEvent.SlideOutLong);

			transform.DOLocalMove(new Vector2(transform.localPosition.x, OffScreenPosition), 0.5f)
				.SetEase(Ease.InCirc);

			yield return new WaitForSeconds(0.5f);

			deliveryController.Hide();
		}

		public override void ShowMenu()
		{
			base.ShowMenu();
			RefreshPanel();
		}

		public override void HideMenu()
		{
			base.HideMenu();
		}

		/// <summary>
		/// True when any card occupies index 4 or 5.
		/// </summary>
		private bool DeliveryIsInFCMSlot()
		{
			for (int i = 0; i < _deliverySlots.Length; i++)
			{
				if (_deliverySlots[i] != null && i >= MAX_NUM_NON_FCM_SLOTS)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Returns -1 when the slot is not in the array.
		/// </summary>
		public int GetIndexOfDeliverySlot(DeliverySlot slot)
		{
			return _deliverySlots.ToList().IndexOf(slot);
		}

		public void OnFCMStatusChanged(Enums.FCMState state)
		{
			RefreshPanel();
		}

		/// <summary>
		/// Flips every other card back face-down, so at most one card stays actively flipped.
		/// </summary>
		public void OnCardActivelyFlipped(DeliverySlot cardFlipped)
		{
			foreach (var slot in _deliverySlots)
			{
				if (slot != null && slot != cardFlipped)
				{
					slot.StartCoroutine(slot.FlipCard(false));
				}
			}
		}

		/// <summary>
		/// The first pass records whether any timer runs and whether anything is openable. The
		/// second pass uses those flags to pick each view. With one card counting down, one
		/// openable and one idle, they get the counting-down, openable and instant-open views. With
		/// nothing counting down but one openable, the others get the default view.
		/// </summary>
		private void UpdateDeliverySlots()
		{
			bool hasSomethingCountingDown = false;
			bool hasOpenableSomethings = false;

			foreach (var slot in _deliverySlots)
			{
				if (slot == null)
				{
					continue;
				}

				if (slot.DeliveryInstance.TimerIsCountingDown)
				{
					hasSomethingCountingDown = true;
				}

				if (slot.DeliveryInstance.IsOpenable)
				{
					hasOpenableSomethings = true;
				}
			}

			foreach (var slot in _deliverySlots)
			{
				if (slot == null)
				{
					continue;
				}

				var delivery = slot.DeliveryInstance;

				if (hasSomethingCountingDown)
				{
					if (delivery.TimerIsCountingDown)
					{
						slot.SetToCountingDownView();
					}
					else if (delivery.IsOpenable)
					{
						slot.SetToOpenableView();
					}
					else
					{
						slot.SetToInstantOpenView();
					}
				}
				else if (hasOpenableSomethings)
				{
					if (delivery.IsOpenable)
					{
						slot.SetToOpenableView();
					}
					else
					{
						slot.SetToDefaultView();
					}
				}
				else
				{
					slot.SetToDefaultView();
				}

				// Refreshed after every view change, whichever branch ran.
				slot.RefreshSlotCard();
			}
		}

		/// <summary>
		/// Each basket at index 4 or 5 asks the delivery manager for a slot. If the answer is
		/// within 0 to 5, the basket's SlotIndex is rewritten and its card is recreated there,
		/// which replaces that index's placeholder. Otherwise the basket stays where it is.
		/// </summary>
		private void TryShuffleDownExcessBaskets()
		{
			for (int i = MAX_NUM_NON_FCM_SLOTS; i < MAX_NUM_SLOTS; i++)
			{
				if (_deliverySlots[i] != null)
				{
					var delivery = _deliverySlots[i].DeliveryInstance;
					var slot = _deliveryManager.GetSlotForNewDelivery();
					if (slot >= 0 && slot < MAX_NUM_SLOTS)
					{
						delivery.SlotIndex = slot;
						RemoveDeliverySlot(i);
						CreateDeliverySlot(delivery);
					}
				}
			}
		}
	}
}
