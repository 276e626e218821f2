/*
 * Runs a waffle-building serve-customer minigame. Injection sets the title and finds the plate
 * target, guidance arrow, wrong-answer image and draggable pieces. Start waits one frame, finds
 * the preview customer, order card, raw image and camera, then picks a random order.
 * MakeOrderDecision draws a WaffleType, SpecifyIngredientsNeeded expands it into
 * IngredientsNeeded, and the order card is sized and filled from that list. ProgressUpdated turns
 * a count of placed ingredients into CurrentProgress, and ExitMinigame sends a stats event and
 * frees the render texture before the base exit.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using Spine.Unity;
using Runaway.Extensions;
using UnityEngine.UI;
using CatCafe.Enums;
using CatCafe.Managers;
using CatCafe.Interfaces;
using System.Collections;

namespace CatCafe.UI.Minigame
{
    public class MinigameMakeWaffles : ServeCustomerMinigame
	{
        private WaffleType _waffleWanted;
		/// <summary>
		/// Holds the current order. MakeOrderDecision clears and refills it, and ProgressUpdated
		/// compares completed counts against its length.
		/// </summary>
		public List<Ingredient> IngredientsNeeded = new List<Ingredient>();

        public enum WaffleType
		{
			SBa      = 0, // No Cream - Syrup, Banana
			SBe      = 1,
			SC       = 2,
			SBaBe    = 3,
			SBaC     = 4,
			SBeC     = 5,
			SBaBeC	 = 6,
			BaBe     = 7, // No Syrup - Banana, Berry
			BaC      = 8,
			BaBeC	 = 9,
			BeC      = 10, // No Syrup or Banana - Berry, Cream
			/// <summary>
			/// NUM_WAFFLES sits after the last real type, so it counts the eleven types and serves
			/// as the exclusive upper bound for the random pick.
			/// </summary>
			NUM_WAFFLES,
		}

		/// <summary>
		/// These integer values are passed directly to the order card's AddIngredient.
		/// </summary>
		public enum Ingredient
		{
			Syrup     = 0,
			Banana    = 1,
			Berry     = 2,
			Cream     = 3,
		}

        public class Factory : Factory<MinigameMakeWaffles>
		{
			public MinigameMakeWaffles Create()
			{
				var minigame = base.Create();
				return minigame;
			}
		}

        [Inject]
        public void Initialise()
        {
            TitleText = _localizationManager.GetString("MINIGAME_WAFFLE_TITLE");

            // The paths are relative to this object's transform, so the prefab hierarchy must keep
            // these names.
            _targetDragItem = GameObjectExtension.SearchForNamedChild<Image>(transform, "Window/Table/Plate");
            _guidanceArrow = GameObjectExtension.SearchForNamedChild<Image>(transform, "Window/MakeWafflesMGArrow/Image");
            _incorrectFeedback = GameObjectExtension.SearchForNamedChild<Image>(transform, "Window/Table/WrongFeedback");

            _draggables = gameObject.GetComponentsInChildren<ServeCustomerMGDraggable>();
        }


        protected override IEnumerator Start()
        {
            SoftGuidenceText = "MINIGAME_WAFFLE_EXPLANATION_1";

            // Waits one frame before the lookups and order setup below.
            yield return null;
            
            _dummyCustomer = GameObjectExtension.SearchForNamedChild<SkeletonAnimation>(transform, "DummyCustomer");
            // CustomerOrderCard must be assigned before MakeOrderDecision, which calls Set2x1,
            // Set2x2 and AddIngredient on it.
            CustomerOrderCard = GetComponentInChildren<WaffleMGOrder>();
            _rawImage = GameObjectExtension.SearchForNamedChild<RawImage>(transform, "RawImage");
            _cam = GameObjectExtension.SearchForNamedChild<Camera>(transform, "Cam");

            MakeOrderDecision();
            AssignCustomersSkinToRenderTextureSkin();
            // The preview customer starts looping Idle while hidden, so it is already animating
            // when WaitToShowCustomer runs.
            _dummyCustomer.AnimationState.SetAnimation(0, "Idle", true);
            _dummyCustomer.gameObject.SetActive(false);

            StartCoroutine(WaitToShowCustomer());
            MinigameSuccessText.Add("MINIGAME_WAFFLE_FEEDBACK_1");
            MinigameSuccessText.Add("MINIGAME_WAFFLE_FEEDBACK_2");
            MinigameSuccessText.Add("MINIGAME_WAFFLE_FEEDBACK_3");
            MinigameSuccessText.Add("MINIGAME_WAFFLE_FEEDBACK_4");
            MinigameSuccessText.Add("MINIGAME_WAFFLE_FEEDBACK_5");
        }

        // This is done when the game is opened

        public override void MakeOrderDecision()
        {
            base.MakeOrderDecision();
            // Clearing first keeps a repeated decision from appending onto the previous order.
            IngredientsNeeded.Clear();
            // The integer Random.Range excludes its maximum, so this yields 0 through 10, one
            // value for each WaffleType.
            var waffleTypeIntToMake = UnityEngine.Random.Range((int)WaffleType.SBa, (int)WaffleType.NUM_WAFFLES);

            _waffleWanted = (WaffleType)(waffleTypeIntToMake);

            SpecifyIngredientsNeeded();

            // Orders have two to four ingredients. Two use the 2x1 card layout, and three or four
            // use the 2x2 layout. Example: BaC gives Banana and Cream, so Set2x1 runs, followed by
            // AddIngredient(1) and AddIngredient(3).
            if(IngredientsNeeded.Count <= 2)
            {
                CustomerOrderCard.Set2x1();
            }
            else
            {
                CustomerOrderCard.Set2x2();
            }

            for (int indexWant = 0; indexWant < IngredientsNeeded.Count; indexWant++)
            {
                CustomerOrderCard.AddIngredient((int)IngredientsNeeded[indexWant]);
            }

        }

        public void ProgressUpdated(int completedCount)
        {
            // Records when progress last changed, using the time manager's clock.
            _timeSinceLastProgress = _timeManager.GetTime();

			// The extra 1 in the divisor keeps progress below 1 when every ingredient is placed.
			// Example: with 3 ingredients, completing all 3 gives 3/4 = 0.75.
			CurrentProgress = (float)completedCount / ((float)IngredientsNeeded.Count + 1.0f);

			if(completedCount == IngredientsNeeded.Count)
			{
                // Once every ingredient is placed, the guidance switches to the second explanation
                // key.
                SoftGuidenceText = "MINIGAME_WAFFLE_EXPLANATION_2";
            }
            
        }

        protected override void SpecifyIngredientsNeeded()
        {
            // Each case adds its ingredients in the fixed order Syrup, Banana, Berry, Cream.
            // NUM_WAFFLES has no case and would leave the list empty.
            switch (_waffleWanted)
            {
                case WaffleType.BaBe: // No Syrup - Banana, Berry
                {
                    IngredientsNeeded.Add(Ingredient.Banana);
                    IngredientsNeeded.Add(Ingredient.Berry);

                    break;
                }
                case WaffleType.BaBeC: // No Syrup - Banana, Berry, Cream
                {
                    IngredientsNeeded.Add(Ingredient.Banana);
                    IngredientsNeeded.Add(Ingredient.Berry);
                    IngredientsNeeded.Add(Ingredient.Cream);

                    break;
                }
                case WaffleType.BaC: // No Syrup or Berry - Banana, Cream 
                {
                    IngredientsNeeded.Add(Ingredient.Banana);
                    IngredientsNeeded.Add(Ingredient.Cream);

                    break;
                }
                case WaffleType.BeC: // No Syrup or Banana - Berry, Cream 
                {
                    IngredientsNeeded.Add(Ingredient.Berry);
                    IngredientsNeeded.Add(Ingredient.Cream);

                    break;
                }
                case WaffleType.SBa: // No Cream - Syrup, Banana
                {
                    IngredientsNeeded.Add(Ingredient.Syrup);
                    IngredientsNeeded.Add(Ingredient.Banana);

                    break;
                }
                case WaffleType.SBaBe: // No Cream - Syrup, Banana, Berry
                {
                    IngredientsNeeded.Add(Ingredient.Syrup);
                    IngredientsNeeded.Add(Ingredient.Banana);
                    IngredientsNeeded.Add(Ingredient.Berry);

                    break;
                }
                case WaffleType.SBaBeC: // Syrup, Banana, Berry, Cream (All)
                {
                    IngredientsNeeded.Add(Ingredient.Syrup);
                    IngredientsNeeded.Add(Ingredient.Banana);
                    IngredientsNeeded.Add(Ingredient.Berry);
                    IngredientsNeeded.Add(Ingredient.Cream);

                    break;
                }

                case WaffleType.SBaC: // No Berry - Syrup, Banana, Cream
                {
                    IngredientsNeeded.Add(Ingredient.Syrup);
                    IngredientsNeeded.Add(Ingredient.Banana);
                    IngredientsNeeded.Add(Ingredient.Cream);

                    break;
                }
                case WaffleType.SBe: // No Banana or Cream - Syrup, Berry
                {
                    IngredientsNeeded.Add(Ingredient.Syrup);
                    IngredientsNeeded.Add(Ingredient.Berry);

                    break;
                }
                case WaffleType.SBeC: // No Banana - Syrup, Berry, Cream
                {
                    IngredientsNeeded.Add(Ingredient.Syrup);
                    IngredientsNeeded.Add(Ingredient.Berry);
                    IngredientsNeeded.Add(Ingredient.Cream);

                    break;
                }
                case WaffleType.SC: // No Berry or Banana - Syrup, Cream
                {
                    IngredientsNeeded.Add(Ingredient.Syrup);
                    IngredientsNeeded.Add(Ingredient.Cream);

                    break;
                }
            }
        }

        public override void ServeCustomer()
        {
            base.ServeCustomer();

            _dummyCustomer.AnimationState.SetAnimation(0, "Level_Up", false);
            // AddAnimation queues Idle on track 0 with no delay, so the one-shot Level_Up returns
            // to a looping Idle.
            _dummyCustomer.AnimationState.AddAnimation(0, "Idle", true, 0f);
        }

        public override void ExitMinigame()
        {
            Dictionary<string, string> eventDetails = new Dictionary<string, string>();
            eventDetails.Add("MinigameType", MinigameType.MakeWaffles.ToString());
            // Reports which minigame was exited, keyed by the MakeWaffles enum name.
            _statsManager.SendEvent(TrackedEvent.Minigame, eventDetails);

            if(rt != null)
			{
                // Release frees the texture's GPU memory, and Destroy then removes the
                // RenderTexture object itself.
                rt.Release();
                GameObject.Destroy(rt);
			}
            base.ExitMinigame();
        }
    }
}
