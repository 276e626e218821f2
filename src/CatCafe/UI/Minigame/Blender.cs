	/*
	 * A draggable blender for the smoothie minigame. Ingredients released onto it are checked
	 * against the manager's needed list, and each accepted one tints the liquid. Once the contents
	 * count matches the needed count, the blender is swapped for a filled glass and the manager is
	 * told the order can be delivered. Zenject calls Initialise first to cache the child images.
	 * BeginMinigame must then run before any drop, since it finds the manager that AddIngredient
	 * and ManageCollision dereference. Dragging moves the blender by the pointer's world-space
	 * movement. On release it looks for an overlapping order card and then tweens back to
	 * startPos.
	 */
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;
	using UnityEngine.EventSystems;
	using UnityEngine.UI;
	using DG.Tweening;
	using Zenject;
	using Runaway.Extensions;
	using CatCafe.Managers;
	using CatCafe.Enums;

	namespace CatCafe.UI.Minigame
	{
		public class Blender : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IServeCustomerDropTarget
		{
			private MinigameMakeSmoothie _manager;
			[Header("Setup Variables")]
			public Vector2 startPos;
			public Color BananaBerryColour;
			public Color KiwiAppleColour;
			public Color PineMangoColour;
			public Color SpinachAvoColour;

			/// <summary>
			/// Accepted ingredients in the order they were added; entries are distinct because
			/// AddIngredient rejects repeats.
			/// </summary>
			public List<MinigameMakeSmoothie.Ingredient> contents = new List<MinigameMakeSmoothie.Ingredient>();
			
			private ResourceManager _resourceManager;
			private AudioManager _audioManager;

			private bool selected = false;
			/// <summary>
			/// Drag accumulator: reset to startPos on pointer down, then offset by each pointer
			/// delta in OnDrag.
			/// </summary>
			private Vector2 lastPos;
			/// <summary>
			/// Last pointer position in world space, used to turn each drag event into a delta.
			/// </summary>
			private Vector2 mousePos;
			private GameObject arrow;

			public bool colliding = false;

			bool _minigameHasBegun = false;

			Image _blenderLiquidImage;
			Image _blenderLiquidShine;
			Image _drinkLiquidImage;

			Transform _blenderRoot;
			Transform _drinkRoot;

			[Inject]
			public void Initialise(ResourceManager resourceManager,
				AudioManager audioManager)
			{
				_resourceManager = resourceManager;
				_audioManager = audioManager;

				// Caches the liquid images under both the "Blender" and "Glass" children, so
				// AddIngredient can show the glass with the final colour without searching again.
				_blenderRoot = transform.SearchForNamedChild ("Blender");
				_blenderLiquidImage = _blenderRoot.SearchForNamedChild<Image> ("Liquid");
				_blenderLiquidShine = _blenderRoot.SearchForNamedChild<Image> ("Shine");

				_drinkRoot = transform.SearchForNamedChild ("Glass");
				_drinkLiquidImage = _drinkRoot.SearchForNamedChild<Image> ("Liquid");
			}

			public void BeginMinigame()
			{
				_minigameHasBegun = true;
				// The manager is expected exactly three parents up; if it isn't there, the
				// component is disabled.
				_manager = transform.parent.parent.parent.GetComponent<MinigameMakeSmoothie>();
				if(!_manager) enabled = false;

				// Records the resting position that OnPointerUp and OnApplicationPause tween back
				// to.
				startPos = transform.position;
				lastPos = startPos;

				arrow = transform.parent.parent.SearchForNamedChild("MakeSmoothieMGArrow").gameObject;
				arrow.SetActive(false);
			}
			
			/// <summary>
			/// Casts the int straight to the enum with no range check, so the value must be a valid
			/// ingredient.
			/// </summary>
			public bool AddIngredient(int type)
			{
				return AddIngredient((MinigameMakeSmoothie.Ingredient)type);
			}

			/// <summary>
			/// Blends RGB linearly, with amount weighting the first colour; alpha is dropped, so
			/// the result is opaque. Example: red (1,0,0) over blue (0,0,1) at 0.4 gives (0.4, 0,
			/// 0.6).
			/// </summary>
			public Color MixIngredient(Color color, Color backColor, float amount)
			{
				float rFinal = color.r * amount + backColor.r * (1-amount);
				float gFinal = color.g * amount + backColor.g * (1-amount);
				float bFinal = color.b * amount + backColor.b * (1-amount);
				return new Color(rFinal, gFinal, bFinal);
			}

			/// <summary>
			/// Accepts an ingredient only if the order needs it and it isn't already in the
			/// blender. Otherwise it plays the error sound and the manager's incorrect feedback.
			/// ProgressUpdated runs in both cases with the current count. Returns whether the
			/// ingredient was taken.
			/// </summary>
			public bool AddIngredient(MinigameMakeSmoothie.Ingredient ingredient)
			{
				bool result = false;
				if(_manager.ingredientsNeeded.Contains(ingredient) && !contents.Contains(ingredient))
				{
					// Weight kept from the existing liquid colour. The first ingredient uses 0, so
					// the liquid becomes exactly that ingredient's colour. Later ones keep 40% of
					// the old colour and take 60% of the new one.
					var alpha = 0f;
					if (contents.Any())
					{
						alpha = .4f;
					}
					
					result = true;
					contents.Add(ingredient);
					_manager.CustomerOrderCard.CheckOffNeeds((int)ingredient);
					_audioManager.PlaySFX(AudioEvent.MinigameBlender);


					switch (ingredient)
					{
						case MinigameMakeSmoothie.Ingredient.BananaBerry:
							_blenderLiquidImage.color = MixIngredient (_blenderLiquidImage.color, BananaBerryColour, alpha);
							break;
						case MinigameMakeSmoothie.Ingredient.KiwiApple:
							_blenderLiquidImage.color = MixIngredient (_blenderLiquidImage.color, KiwiAppleColour, alpha);
							break;
						case MinigameMakeSmoothie.Ingredient.PineMango:
							_blenderLiquidImage.color = MixIngredient (_blenderLiquidImage.color, PineMangoColour, alpha);
							break;
						case MinigameMakeSmoothie.Ingredient.SpinachAvo:
							_blenderLiquidImage.color = MixIngredient (_blenderLiquidImage.color, SpinachAvoColour, alpha);
							break;
					}
					
					// Completion is judged by count alone. The glass copies the blender's final
					// colour before the manager is notified.
					if(_manager.ingredientsNeeded.Count == contents.Count)
					{
						_blenderRoot.gameObject.SetActive (false);
						_drinkRoot.gameObject.SetActive (true);
						
						_drinkLiquidImage.color = _blenderLiquidImage.color;

						_manager.OrderReadyToDeliver();
					}
				}
				else
				{
					_audioManager.PlaySFX(AudioEvent.MinigameIncorrectAction);
					_manager.FireIncorrectIngredientFeedback();
				}

				
				_manager.ProgressUpdated(contents.Count);

				return result;
			}

			public void ManageCollision(Collider2D other)
			{
				// Acts only on the frame the left mouse button is released.
				if(Input.GetMouseButtonUp(0))
				{
					//Collide this Blender with an Ingredient
					if(other.GetComponent<ServeCustomerMGDraggable>())
					{
						bool success = AddIngredient(other.GetComponent<ServeCustomerMGDraggable>().myIngredient);
						// On success, the full bowl is hidden and a sibling "EmptyBowl" is shown
						// if one exists; if none exists, the full bowl stays visible.
						if(success)
						{
							Image fullBowl = other.GetComponent<Image>();
							Image emptyBowl = other.transform.parent.SearchForNamedChild<Image>("EmptyBowl");
							
							if(emptyBowl != null)
							{
								fullBowl.gameObject.SetActive(false);
								emptyBowl.gameObject.SetActive(true);
							}
						}
					}
					else if(other.GetComponent<SmoothieMGOrder>())
					{
						// An order card is served only once, and only after every needed
						// ingredient is in. Serving empties contents for the next order.
						if(other.GetComponent<SmoothieMGOrder>().served) return;
						else if(_manager.ingredientsNeeded.Count != contents.Count) return;
						else
						{
							other.GetComponent<SmoothieMGOrder>().served = true;
							contents.Clear();
						}
					}
				}		
			}

			public void OnPointerDown(PointerEventData eventData)
			{
				selected = true;
				lastPos = startPos;
				mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			}

			public void OnPointerUp(PointerEventData eventData)
			{
				if(selected)
				{
					// Looks for colliders in a 0.75 × 0.75 world-unit box, unrotated, at the
					// blender's current position; only order cards among them are passed on.
					Collider2D [] hitColliders = Physics2D.OverlapBoxAll(transform.position, new Vector2(0.75f, 0.75f), 0);
		            for(int i = 0; i < hitColliders.Length; i++)
		            {
		            	if(hitColliders [i].gameObject.GetComponent<SmoothieMGOrder>())
		            	{
		                	ManageCollision(hitColliders [i].gameObject.GetComponent<BoxCollider2D>());
		                }
		            }
	            }
	            selected = false;
	            // Whether or not anything was hit, the blender slides back to its resting place
	            // over 0.2 seconds.
	            transform.DOMove(startPos, 0.2f, false);
			}

			public void OnDrag(PointerEventData eventData)
			{
				Vector2 temp = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				if(mousePos != temp)
				{
					temp -= mousePos;
					lastPos += temp;
					transform.position = lastPos;
					mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				}	
			}

			public void OnApplicationPause(bool pause)
			{
				// On resume, returns the blender to its start position, but only after the
				// minigame has begun, because startPos is set in BeginMinigame.
				if (!pause && _minigameHasBegun)
				{
					transform.DOMove (startPos, 0.2f, false);
				}
			}
		}
	}
