/*
 * Plays the delivery reward animation. A heart grows and moves, then gives way to a basket card
 * styled for the last earned delivery's rarity. The card then shrinks away, notifies the currency
 * feedback manager and spawns an XP collectible. Child objects are looked up by path in Awake and
 * services are injected by Zenject before playback. WaitToPlayDeliveryFeedback defers playback
 * until the item selection scroll view closes. RunningFeedback is only cleared here, at the end of
 * the sequence.
 */
using System.Collections;
using CatCafe.Enums;
using CatCafe.Localization;
using CatCafe.Managers;
using DG.Tweening;
using Runaway.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class DeliveryFeedback : MonoBehaviour
{
	#region Private
	private Image _heartImage;
	private Image _basketImage;
	private Image _basketSprite;
	private Text _rarityText;
	private Text _titleText;
	private ParticleSystem _dustParticles;
	private CurrencyFeedbackManager _currencyManager;
	private ItemSelectionScrollViewManager _itemSelectionScrollViewManager;
	private AudioManager _audioManager;
	private DeliveryManager _deliveryManager;
	private ResourceManager _resourceManager;
	private CollectibleManager _collectibleManager;
	private LocalizedText _localizedBasketRarity;
	#endregion

	#region Data
	public bool RunningFeedback;
	#endregion


	[Inject]
	public void Initialise(ItemSelectionScrollViewManager itemSelectionScrollViewManager,CurrencyFeedbackManager currentyManager,AudioManager audioManager, DeliveryManager deliveryManager,
		ResourceManager resourceManager, CollectibleManager collectibleManager)
	{
		_itemSelectionScrollViewManager = itemSelectionScrollViewManager;
		_currencyManager = currentyManager;
		_audioManager = audioManager;
		_deliveryManager = deliveryManager;
		_resourceManager = resourceManager;
		_collectibleManager = collectibleManager;
	}

	private void Awake()
	{
		// Each path is relative to this object, so these calls depend on the prefab's child names
		// and nesting.
		_heartImage = transform.SearchForNamedChild<Image>("Heart");
		_basketImage = transform.SearchForNamedChild<Image>("BasketCard");
		_basketSprite = transform.SearchForNamedChild<Image>("BasketCard/Basket");
		_rarityText = transform.SearchForNamedChild<Text>("BasketCard/RarityText");
		_localizedBasketRarity = _rarityText.GetComponent<LocalizedText>();
		_dustParticles = transform.SearchForNamedChild<ParticleSystem>("DustParticles");
		_titleText = transform.SearchForNamedChild<Text>("TitleText");
	}

	/// <summary>
	/// Resets the heart and the basket to fixed starting poses first, so every replay looks the
	/// same even if an earlier sequence left them scaled, moved or faded.
	/// </summary>
	public void PlayFeedback()
	{
		_heartImage.transform.localScale = Vector3.one;
		_heartImage.transform.eulerAngles = Vector3.zero;
		_heartImage.transform.localPosition = new Vector3(-44, -613, 0);
		_heartImage.gameObject.SetActive(true);
		_heartImage.color = Color.white;
		// The common look is applied first and kept when there is no last delivery or its rarity
		// is outside 1 to 5.
		_basketSprite.sprite = _resourceManager.GetSpriteFromEnum(IconSpriteType.DeliveryBasketCommon);

		_localizedBasketRarity.SetKeyAndUpdate("DELIVERY_BASKET_BASIC");
		_rarityText.color = ColourReference.GetColour(ColourEnum.BrownColourText);
		
		if (_deliveryManager.LastEarnedDelivery != null)
		{
			switch (_deliveryManager.LastEarnedDelivery.DeliveryItemData.Rarity)
			{
				case 1:
					_basketSprite.sprite = _resourceManager.GetSpriteFromEnum(IconSpriteType.DeliveryBasketCommon);
					_localizedBasketRarity.SetKeyAndUpdate("DELIVERY_BASKET_BASIC");
					_rarityText.color = ColourReference.GetColour(ColourEnum.BrownColourText);
					break;
				case 2:
					_basketSprite.sprite = _resourceManager.GetSpriteFromEnum(IconSpriteType.DeliveryBasketUncommon);
					_localizedBasketRarity.SetKeyAndUpdate("DELIVERY_BASKET_GOOD");
					_rarityText.color = ColourReference.GetColour(ColourEnum.UncommonRarity);
					break;
				case 3:
					_basketSprite.sprite = _resourceManager.GetSpriteFromEnum(IconSpriteType.DeliveryBasketRare);
					_localizedBasketRarity.SetKeyAndUpdate("DELIVERY_BASKET_GREAT");
					_rarityText.color = ColourReference.GetColour(ColourEnum.RareRarity);
					break;
				case 4:
					_basketSprite.sprite = _resourceManager.GetSpriteFromEnum(IconSpriteType.DeliveryBasketEpic);
					_localizedBasketRarity.SetKeyAndUpdate("DELIVERY_BASKET_HUGE");
					_rarityText.color = ColourReference.GetColour(ColourEnum.EpicRarity);
					break;
				case 5:
					_basketSprite.sprite = _resourceManager.GetSpriteFromEnum(IconSpriteType.DeliveryBasketLegendary);
					_localizedBasketRarity.SetKeyAndUpdate("DELIVERY_BASKET_AMAZING");
					_rarityText.color = ColourReference.GetColour(ColourEnum.LegendaryRarity);
					break;

			}
		}

		// The basket starts at 0.6 scale so the later OutBack scale to 1 reads as a pop.
		_basketImage.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
		_basketImage.transform.localPosition = new Vector3(0, 0, 0);
		// A zero-duration fade makes the title invisible at once before it is activated, ready to
		// fade in later.
		_titleText.DOFade(0, 0);
		_titleText.gameObject.SetActive(true);


		// Appended steps run one after another, and Join runs alongside the step appended just
		// before it. The basket reveal at about 1.8 s has the heart growing and fading and the
		// title fading in at the same time.
		Sequence heartSequence = DOTween.Sequence();
		
	
		heartSequence.Append(_heartImage.transform.DOScale(new Vector3(2,2, 2), 0.5f).SetEase(Ease.OutBack));
		heartSequence.AppendInterval(0.05f);
		heartSequence.Append(_heartImage.transform.DOLocalMove(new Vector3(_heartImage.transform.position.x + 0.38f, 0, 0), 0.75f).SetEase(Ease.OutQuart));
		heartSequence.Append(_heartImage.transform.DOScale(new Vector3(4, 4, 4), 0.5f).SetEase(Ease.InQuart));
		// Fires when the heart reaches 4x scale, so the sound, the dust and the basket appear
		// together with the reveal.
		heartSequence.AppendCallback(() => 
		{
			_audioManager.PlaySFX(AudioEvent.DeliveryCardCollection);
			_dustParticles.Play();
			_basketImage.gameObject.SetActive(true);
		});
		heartSequence.Append(_basketImage.transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.4f).SetEase(Ease.OutBack));
		heartSequence.Join(_heartImage.transform.DOScale(new Vector3(6, 6, 6), 0.4f).SetEase(Ease.OutQuint));
		heartSequence.Join(_heartImage.DOFade(0, 0.2f).SetEase(Ease.OutQuint));
		heartSequence.Join(_titleText.DOFade(1, 0.2f).SetEase(Ease.InQuint));
		heartSequence.AppendInterval(1.0f);
		heartSequence.AppendCallback(() => 
		{
			_audioManager.PlaySFX(AudioEvent.NextDeliveryItem);
		});
		// Shrinks the basket to zero while dropping it to local y -550, and fades the title out
		// over the same half second.
		heartSequence.Append(_basketImage.transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack));
		heartSequence.Join(_basketImage.transform.DOLocalMove(new Vector3(0, -550, 0), 0.5f).SetEase(Ease.InBack));
		heartSequence.Join(_titleText.DOFade(0, 0.25f).SetEase(Ease.OutQuint));
		// Objects are hidden and completion is signalled only after the exit tween, so listeners
		// see a finished animation.
		heartSequence.AppendCallback(() => 
		{
			_basketImage.gameObject.SetActive(false);
			_titleText.gameObject.SetActive(false);
			_currencyManager.OnNewDeliveryFeedbackComplete.Invoke();
			RunningFeedback = false;
		});
		heartSequence.AppendCallback(() =>
		{
			// Spawns from the basket's world position at this point, after it has moved down and
			// shrunk.
			_collectibleManager.CreateCollectible(Currency.XP,_deliveryManager.LastEarnedDelivery.DeliveryItemData.XP,_basketImage.transform.position,true);
		});
		
	}

	public void WaitToPlayDeliveryFeedback()
	{
		StartCoroutine(WaitRoutine());
	}

	/// <summary>
	/// Polls once per frame. If the scroll view is already closed, PlayFeedback runs right away,
	/// inside the StartCoroutine call.
	/// </summary>
	private IEnumerator WaitRoutine()
	{
		while (_itemSelectionScrollViewManager.IsItemSelectionScrollviewOpen())
		{
			yield return 0;
		}

		PlayFeedback();
	}

}
