	/*
	 * Abstract base for a customer's order card. AllIngredients holds the order's ingredient ids
	 * in display order. Needs holds the ones still outstanding, and the blender sets served once
	 * the drink is handed over. Set2x1 or Set2x2 must run before ingredients are added or checked
	 * off: they clear both lists and choose which layout _usingTransform points to. CheckOffNeeds
	 * then greys out and ticks the matching slots. AnimateIn and AnimateOut are DOTween sequences
	 * for the card's entrance and exit.
	 */
	using System.Collections.Generic;
	using DG.Tweening;
	using UnityEngine;
	using UnityEngine.UI;
	using Zenject;
	using Runaway.Extensions;
	using CatCafe.Managers;

	namespace CatCafe.UI.Minigame
	{
		public abstract class MGOrder : MonoBehaviour
		{
			// Ingredients still needed from the customer CURRENT 'SERVE CUSTOMER' ORDER
			public bool served;
			/// <summary>
			/// Ids can repeat; each CheckOffNeeds call removes only one occurrence.
			/// </summary>
			public List<int> Needs;

			// Ingredients sets within the Minigame, either 2x1 or 2x2
			public List<int> AllIngredients = new List<int>();

			protected Transform _contents2x2;
			protected Transform _contents2x1;
			protected Transform _usingTransform;

			// Reference to one Sample and the Ingredients being added to our Customer's Order Card
			protected Image _ingredientSample;
			/// <summary>
			/// Slot images, expected to line up index for index with AllIngredients.
			/// </summary>
			protected List<Image> _ingredients = new List<Image>();

			protected RawImage _customerImage;

			protected ParticleSystem _ingredientFeedback;

			protected ResourceManager _resourceManager;

			[Inject]
			private void Initialize(ResourceManager resourceManager)
			{
				_resourceManager = resourceManager;
			}

			void Awake()
			{
				_contents2x2 = transform.SearchForNamedChild("Contents2x2");
				_contents2x1 = transform.SearchForNamedChild("Contents2x1");
				_ingredientSample = _contents2x2.SearchForNamedChild<Image>("Ingredient");
				_customerImage = transform.parent.GetComponentInChildren<RawImage>();
				// The feedback particle system is looked up by path under the parent's "Table"
				// child.
				_ingredientFeedback = transform.parent.SearchForNamedChild<ParticleSystem>("Table/IngredientFeedback");
			}

			/// <summary>
			/// Virtual so subclasses can add setup; the sample slot is only a template and starts
			/// hidden.
			/// </summary>
			protected virtual void Start()
			{
				_ingredientSample.gameObject.SetActive(false);
			}

			// CheckOffNeeds
			// Serve Customer and Make Smoothie
			// follows Needs order
			public void CheckOffNeeds(int need)
			{
				// Ignores ids that aren't outstanding. Every matching slot is faded to alpha 0.3
				// using the colour read from the same index in the active layout's child images,
				// and its "Tick" image is enabled. Example: with AllIngredients [2, 3], need 3
				// fades slot 1.
				if(Needs.Contains(need))
				{
					var ingredients = _usingTransform.GetComponentsInChildren<Image>();
					Debug.Log(ingredients.Length);
					Debug.Log(AllIngredients.Count);
					
					_ingredientFeedback.Play();
					
					for(int i = 0; i < AllIngredients.Count; i++)
					{
						if(AllIngredients[i] == need)
						{
							Color tempCol = ingredients[i].color;
							tempCol.a = 0.3f;
							_ingredients[i].color = tempCol;
							_ingredients[i].transform.SearchForNamedChild<Image>("Tick").enabled = true;
						}
					}
					Needs.Remove(need);
				}
			}

			// AddIngredient
			// Serve Customer and Make Smoothie
			// - specifies the SMOOTHIE ORDER
			public virtual void AddIngredient(int ingredient)
			{
				AllIngredients.Add(ingredient);
			}

			public void Set2x2()
			{	
				AllIngredients.Clear();
				_ingredients.Clear();

				_contents2x1.gameObject.SetActive(false);
				_contents2x2.gameObject.SetActive(true);
				_usingTransform = _contents2x2;
			}

			public void Set2x1()
			{
				AllIngredients.Clear();
				_ingredients.Clear();

				_contents2x1.gameObject.SetActive(true);
				_contents2x2.gameObject.SetActive(false);
				_usingTransform = _contents2x1;
			}

			public void AnimateOut()
			{
				// Target positions are computed when the sequence is built: lift 10 units (0.15
				// s), drop to y = -200 (0.25 s), then move the customer image to y = 32 (0.25 s).
				var seq = DOTween.Sequence();
				seq.Append(transform.DOLocalMove(new Vector2(transform.localPosition.x, transform.localPosition.y + 10), 0.15f).SetEase(Ease.InOutSine));
				seq.Append(transform.DOLocalMove(new Vector2(transform.localPosition.x, -200), 0.25f).SetEase(Ease.InOutSine));
				seq.Append(_customerImage.transform.DOLocalMove(new Vector2(_customerImage.transform.localPosition.x, 32), 0.25f).SetEase(Ease.InOutSine));
			}

			public void AnimateIn()
			{
				// Starts tilted 15°, slides to x = 0, then wobbles to -10°, +5° and back to 0°,
				// 0.1 s each.
				transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 15f));

				var seq = DG.Tweening.DOTween.Sequence();

				seq.Append(transform.DOLocalMoveX(0, 0.25f));
				seq.Append(transform.DORotate(Vector3.back * 10, 0.1f).SetEase(Ease.InOutSine));
				seq.Append(transform.DORotate(Vector3.forward * 5, 0.1f).SetEase(Ease.InOutSine));
				seq.Append(transform.DORotate(Vector3.zero, 0.1f).SetEase(Ease.InOutSine));
			}
		}
	}
