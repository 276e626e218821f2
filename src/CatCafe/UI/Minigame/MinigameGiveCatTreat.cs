/*
 * Runs a drag-a-treat minigame for one cat. Factory.Create sets ReferenceInstance, injection
 * stores the managers and subscribes HandleOnTreatDropped, and Start builds the localized title,
 * picks two companion cats, finds the UI pieces and plays the intro tween. While DraggingTreat is
 * true, Update keeps the treat image under the mouse. A left-button release goes to
 * HandleMouseRelease, which looks for a cat image whose collider overlaps a treat-tagged collider
 * and raises OnTreatDropped with the result. A successful drop passes through CheckForWin and
 * CompletedTask, which play a cat sound and exit the minigame.
 */
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Managers;
using DG.Tweening;
using Runaway.Extensions;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CatCafe.UI.Minigame
{
	public class MinigameGiveCatTreat : MinigameBase
	{
		/// <summary>
		/// Factory.Create sets this right after construction. It must be set before Start runs,
		/// because Start reads the name and first trait through ReferenceData.
		/// </summary>
		public CatInstance ReferenceInstance;
		private CatInstance _secondaryCat;
		private CatInstance _tertiaryCat;

		private WorldManager _worldManager;
		private CatManager _catManager;
		private AudioManager _audioManager;

		private RawImage _cat1Image;
		private RawImage _cat2Image;
		private RawImage _cat3Image;
		private List<RawImage> _catImages;

		private Image _treatImage;
		private RectTransform _treatsContainer;

		public bool DraggingTreat = false;
		public CatTrait CurrentDraggingTrait;

		/// <summary>
		/// The 'as' cast gives null when Data is not a CatItemData, so the reference cat's data
		/// must be a CatItemData for Start to work.
		/// </summary>
		public CatItemData ReferenceData => ReferenceInstance.Data as CatItemData;

		public class Factory: Factory<MinigameGiveCatTreat>
		{
			public MinigameGiveCatTreat Create(CatInstance instance)
			{
				var minigame = base.Create();
				minigame.ReferenceInstance = instance;
				return minigame;
			}
		}
		public delegate void OnTreatDroppedHandler(bool success);
		public event OnTreatDroppedHandler OnTreatDropped;

		[Inject]
		void Initialize(WorldManager worldManager, CatManager catManager, AudioManager audioManager, LocalizationManager localizationManager)
		{
			_worldManager = worldManager;
			_catManager = catManager;
			_audioManager = audioManager;
			_localizationManager = localizationManager;

			// This subscription gives OnTreatDropped a handler before any drop can happen.
			// Invoking an event with no subscribers would throw a NullReferenceException.
			OnTreatDropped += HandleOnTreatDropped;
		}

		void Start()
		{
			var title = _localizationManager.GetString("MINIGAME_CAT_TREAT_TITLE");
			var name = _localizationManager.GetString(ReferenceData.Name);
			// The localized title is used as a format string, so any {0} placeholder in it
			// receives the localized cat name.
			TitleText = string.Format(title, name);
			// The bool result is ignored here. When the world has no cats, _secondaryCat and
			// _tertiaryCat stay null.
			FindSecondAndThirdCats();

			SoftGuidenceText = "MINIGAME_CAT_TREAT_EXPLANATION";
			MinigameSuccessText.Add("MINIGAME_CAT_TREAT_FEEDBACK_1");
			MinigameSuccessText.Add("MINIGAME_CAT_TREAT_FEEDBACK_2");
			MinigameSuccessText.Add("MINIGAME_CAT_TREAT_FEEDBACK_3");

			// Containers / Groups
			var mainContainer = transform.SearchForNamedChild("MainContainer");
			var catContainer = mainContainer.SearchForNamedChild("CatContainer");
			_treatsContainer = mainContainer.SearchForNamedChild<RectTransform>("TreatContainer");

			// UI Components
			_cat1Image = catContainer.SearchForNamedChild<RawImage>("Cat1");
			_cat2Image = catContainer.SearchForNamedChild<RawImage>("Cat2");
			_cat3Image = catContainer.SearchForNamedChild<RawImage>("Cat3");
			_catImages = new List<RawImage> { _cat1Image, _cat2Image, _cat3Image };

			_treatImage = mainContainer.SearchForNamedChild<Image>("DraggableTreat");

			StartCoroutine(MinigameIntroSequence());
		}

		void Update()
		{
			// The release is handled before the visibility line below clears the flag, so the
			// treat image is hidden on the same frame the button is released.
			if (Input.GetKeyUp(KeyCode.Mouse0))
			{
				HandleMouseRelease();
			}

			_treatImage.gameObject.SetActive(DraggingTreat);

			if (DraggingTreat)
			{
				_treatImage.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				// ScreenToWorldPoint keeps the camera's z, so z is forced to 0 to keep the treat
				// on the UI plane.
				_treatImage.transform.position = new Vector3(_treatImage.transform.position.x, _treatImage.transform.position.y, 0.0f);
			}
		}

		/// <summary>
		/// Fills two companion slots, preferring cats whose first trait is not already used.
		/// Example: the reference cat has trait X and the world holds A(X) and B(Y). Pass one can
		/// only pick B and then removes it, leaving [A]. Pass two hits the single-cat branch and
		/// takes A, so the secondary cat is B and the tertiary cat is A.
		/// </summary>
		private bool FindSecondAndThirdCats()
		{
			List<CatInstance> allCats = _worldManager.GetAllCats();
			if (!allCats.Any())
			{
				return false;
			}

			List<CatInstance> validCats = new List<CatInstance>();

			List<CatTrait> usedTraits = new List<CatTrait>
			{
				ReferenceData.Traits[0],
			};
			// try to find a cat that does not contain the used trait
			// if we can't find a unique one, it just fills with whichever
			for (int i = 0; i < 2; ++i)
			{
				// With only one cat left, nothing is removed, so the same cat fills both slots.
				if (allCats.Count == 1)
				{
					validCats.Add(allCats[0]);
				}
				else
				{
					List<CatInstance> foundCats = new List<CatInstance>();
					foreach(var cat in allCats)
					{
						if (!usedTraits.Contains((cat.Data as CatItemData).Traits[0]))
						{
							foundCats.Add(cat);
						}
					}
					// When every remaining cat shares a used trait, any remaining cat is taken at
					// random.
					CatInstance foundCat = foundCats.Any() ? foundCats.RandomItem() : allCats.RandomItem();

					validCats.Add(foundCat);
					usedTraits.Add((foundCat.Data as CatItemData).Traits[0]);
					// Removing the chosen cat stops it from being picked again while two or more
					// cats remain.
					allCats.Remove(foundCat);
				}
			}

			// validCats always contains at least two
			_secondaryCat = validCats[0];
			_tertiaryCat = validCats[1];

			return true;
		}

		/// <summary>
		/// Builds one DOTween sequence that snaps the pieces offscreen and slides them back, taking
		/// about 0.95 s in total.
		/// </summary>
		private IEnumerator MinigameIntroSequence()
		{
			var cat2TargetPosition = _cat2Image.rectTransform.anchoredPosition;
			var cat3TargetPosition = _cat3Image.rectTransform.anchoredPosition;
			var treatsTargetPosition = _treatsContainer.anchoredPosition;

			var s1 = DOTween.Sequence();
			// Zero-duration tweens snap cat 2 left, cat 3 right and the treats down at once. The
			// target positions were saved above, so they can be restored.
			s1.Append(_cat2Image.rectTransform.DOAnchorPosX(-400, 0f, false));
			s1.Join(_cat3Image.rectTransform.DOAnchorPosX(400, 0f, false));
			s1.Join(_treatsContainer.DOAnchorPosY(-160, 0f, false));

			s1.AppendInterval(0.15f);

			s1.Append(_cat2Image.rectTransform.DOAnchorPos(cat2TargetPosition, 0.25f, false));
			s1.Join(_cat3Image.rectTransform.DOAnchorPos(cat3TargetPosition, 0.25f, false));
			s1.AppendInterval(0.3f);

			s1.Append(_treatsContainer.DOAnchorPos(treatsTargetPosition, 0.25f, false));

			s1.OnComplete(() =>
			{

			});

			// The coroutine ends after one frame, and the sequence keeps playing on its own.
			yield return 0;

		}

		void SetPlayerInputAllowed(bool allowed)
		{
		}


		public void CompletedTask()
		{
			_audioManager.PlaySFX(AudioEvent.CatNoise);

			ExitMinigame();
		}

		public void CheckForWin()
		{
			CompletedTask();
		}

		public void HandleOnTreatDropped(bool success)
		{
			if (success)
			{
				CheckForWin();
			}
		}

		public void HandleMouseRelease()
		{
			if (!DraggingTreat)
			{
				return;
			}

			DraggingTreat = false;

			RawImage catImageToCheck = null;

			bool didDrop = false;

			var mousePosition = (Vector2)Input.mousePosition;
			var filter = new ContactFilter2D();
			foreach (var image in _catImages)
			{
				var results = new Collider2D[128];
				// NoFilter() accepts every layer and depth, and at most 128 overlapping colliders
				// are read per cat.
				int resultCount = image.GetComponent<Collider2D>().OverlapCollider(filter.NoFilter(), results);
				for (int i = 0; i < resultCount; i++)
				{
					if (results[i].tag == "DraggableCatTreat")
					{
						catImageToCheck = image;
						// This break leaves only the inner loop. If several cat images overlap a
						// treat, the last one in _catImages order is chosen.
						break;
					}
				}

			}

			if (catImageToCheck != null)
			{
				// found valid target.
				if (TryGiveTreatToCat(catImageToCheck))
				{
					didDrop = true;
				}
			}

			// When no cat overlaps a treat, didDrop stays false and the handler does nothing.
			OnTreatDropped.Invoke(didDrop);
		}

		private bool TryGiveTreatToCat(RawImage catImage)
		{
			return true;
		}
	}
}
