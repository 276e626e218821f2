using CatCafe.Data;
using CatCafe.Instances;
using CatCafe.Managers;
using Runaway.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CatCafe.UI
{
	/// <summary>
	/// Unity component for a shop card that appears on the shop window. This provides a card with an image, 
	/// cost and some simple information.
	/// <para>
	/// Note that the card is visually comprised of two rounded rectangles, a "normal" and a "special" version.
	/// The "special" card should be used where there is some urgency or additional merit to the shop pack. This
	/// will probably be Max Energy packs, first time offers etc.
	/// </para>
	/// </summary>
	public class ShopCardComplex : ShopCard
	{
		public class Factory : Factory<ShopCardComplex>
		{
			[Inject]
			PackContentItemUI.Factory _shopPackContentsItemFactory;

			[Inject]
			TimeManager _timeManager;

			public ShopCardComplex Create(ShopPackData shopPack, bool hangerVisible = true)
			{
				ShopCardComplex card = base.Create();
				card.Clear();
				card._shopPackData = shopPack;
				card._shopPackID   = shopPack.ID;
				card.Refresh();
				// Contents are spawned after Refresh and before LayoutWidth is measured, so their
				// size counts toward the measured width.
				ArrangeContents(card);

				card.LayoutWidth = RectTransformUtility.CalculateRelativeRectTransformBounds(card._cardTransform).size.x;

				if (!hangerVisible)
				{
					card.HideHangerAndReposition();
				}

				return card;
			}

			void ArrangeContents(ShopCardComplex card)
			{
				// Looked up with the not-required flag, yet used unguarded, so every complex card
				// prefab needs a Card/Contents child.
				RectTransform contentsParent = card.transform.SearchForNamedChild<RectTransform>("Card/Contents", false);
				ManualContentFitter contentFitter = contentsParent.GetComponent<ManualContentFitter>();

				/*
				 * Spawn each item in the pack
				 */

				foreach (var item in card.ShopPackData.ContentList)
				{					
					PackContentItemUI component = _shopPackContentsItemFactory.Create(item);
					component.transform.SetParent(contentsParent, false);
				}

				contentFitter.AlignChildrenVertically();

				Graphic[] graphics = contentsParent.GetComponentsInChildren<Graphic>();
				// The spawned content graphics are added to the fade list so they fade along with
				// the card text.
				card.AddGraphicsToFade(graphics);
			}
		}

		RectTransform _limitedOfferParent;
		Text _countdownText;
		Text _countdownHeader;
		Coroutine _updateCountdownCoroutine;
		WorldManager _worldManager;
		TimeManager _timeManager;

		public TimedShopPackInstance TimedShopPackInstance
		{
			get
			{
				// Reading this property creates and registers a timed pack instance, starting from
				// the current time, when none exists, so even a read has a side effect on the
				// world state.
				TimedShopPackInstance didPackOffer = _worldManager.GetTimedInstanceForShopPackID(ShopPackID);
				if (didPackOffer == null)
				{
					// No pack offer dictionary found for this pack - create it now.
					didPackOffer = new TimedShopPackInstance(ShopPackID, _timeManager.GetTime());
					_worldManager.AddTimedShopPack(didPackOffer);

				}

				return didPackOffer;
			}
		}

		[Inject]
		void Initialize(WorldManager worldManager, TimeManager timeManager)
		{
			_worldManager = worldManager;
			_timeManager  = timeManager;
		}

		protected override void Awake()
		{
			base.Awake();

			_countdownText    = transform.SearchForNamedChild<Text>("Card/Timer/CountdownText", false);
			_limitedOfferParent = transform.SearchForNamedChild<RectTransform>("Card/LimitedOffer", false);
			_countdownHeader    = transform.SearchForNamedChild<Text>("Card/Timer/ExpiresIn", false);

			AddGraphicsToFade(_countdownText, _countdownHeader);

			// Also used unguarded, so every complex card prefab needs a Card/LimitedOffer child
			// despite the optional lookup.
			Graphic[] specialText = _limitedOfferParent.GetComponentsInChildren<Graphic>();

			AddGraphicsToFade(specialText);
		}
		
		public override void Refresh()
		{
			base.Refresh();
			// Runs after base.Refresh, which always resets the price colour to brown, so the
			// yellow accent sticks.
			_price.color = ColourReference.GetColour(ColourEnum.YellowAccentColour);
		}

	}
}
