/*
 * Runs the drink-making minigame for a customer. A random drink is chosen and turned into a list
 * of up to three ingredients, which an order card shows. Progress rises as ingredients are
 * completed. Initialise finds the drop target, arrow, wrong-answer image and draggables. Start
 * waits a frame, finds the customer rig, image and camera, then makes the order and shows the
 * customer. Serving plays a drink animation, and exiting sends a stats event and frees rt before
 * the base exit.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CatCafe.Enums;
using CatCafe.Instances;
using Runaway.Extensions;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Random = System.Random;

namespace CatCafe.UI.Minigame
{
    public class MinigameMakeCoffee : ServeCustomerMinigame
    {
        /// <summary>
        /// The switch matches drinks by name, not position; NUM_DRINKS marks the count and must
        /// stay last so the random pick covers every drink before it.
        /// </summary>
        public enum DrinkType
        {
            BlackCoffee,
            BlackCoffeeS,
            WhiteCoffee,
            WhiteCoffeeS,
            BlackTea,
            WhiteTea,
            BlackTeaS,
            WhiteTeaS,
            NUM_DRINKS
        }

        /// <summary>
        /// Cast to int for the order card, so the card depends on this order of values.
        /// </summary>
        public enum Ingredient
        {
            Coffee,
            Milk,
            Sugar,
            Tea
        }


        private DrinkType drinkWanted;

        /// <summary>
        /// Rebuilt on every order decision; its count sets the card layout and the progress
        /// divisor.
        /// </summary>
        [HideInInspector] public List<Ingredient> ingredientsNeeded = new List<Ingredient>();


        [Inject]
        public void Initialise()
        {
            TitleText = _localizationManager.GetString("MINIGAME_COFFEE_TITLE");
            _targetDragItem = this.gameObject.transform.SearchForNamedChild<Image>("Window/Table/Drink");
            _guidanceArrow = this.gameObject.transform.SearchForNamedChild<Image>("Window/MakeCoffeeMGArrow/Image");
            _incorrectFeedback =
                this.gameObject.transform.SearchForNamedChild<Image>("Window/Table/WrongFeedback");
            _draggables = gameObject.GetComponentsInChildren<ServeCustomerMGDraggable>();
        }


        protected override IEnumerator Start()
        {
            SoftGuidenceText = "MINIGAME_COFFEE_EXPLANATION_1";

            //allows initialise to be called first
            yield return null;

            _dummyCustomer = transform.SearchForNamedChild<SkeletonAnimation>("DummyCustomer");
            CustomerOrderCard = GetComponentInChildren<CoffeeMGOrder>();
            _rawImage = transform.SearchForNamedChild<RawImage>("RawImage");
            _cam = transform.SearchForNamedChild<Camera>("Cam");

            // The order must be made after CustomerOrderCard is found, because it fills the card.
            MakeOrderDecision();

            AssignCustomersSkinToRenderTextureSkin();

            _dummyCustomer.AnimationState.SetAnimation(0, "Idle", true);

            // Hidden before WaitToShowCustomer is started.
            _dummyCustomer.gameObject.SetActive(false);
            StartCoroutine(WaitToShowCustomer());

            MinigameSuccessText.Add("MINIGAME_COFFEE_FEEDBACK_1");
            MinigameSuccessText.Add("MINIGAME_COFFEE_FEEDBACK_2");
            MinigameSuccessText.Add("MINIGAME_COFFEE_FEEDBACK_3");
            MinigameSuccessText.Add("MINIGAME_COFFEE_FEEDBACK_4");
            MinigameSuccessText.Add("MINIGAME_COFFEE_FEEDBACK_5");
        }

        public override void MakeOrderDecision()
        {
            base.MakeOrderDecision();

            // Cleared before SpecifyIngredientsNeeded, which only appends to the list.
            ingredientsNeeded.Clear();
            // The int overload excludes the upper bound, so every drink below NUM_DRINKS can be
            // ordered.
            var drinkIndex = UnityEngine.Random.Range(0, (int)DrinkType.NUM_DRINKS);

            drinkWanted = (DrinkType)drinkIndex;
            SpecifyIngredientsNeeded();

            // One or two ingredients fit a 2x1 card; three need a 2x2 card.
            if (ingredientsNeeded.Count <= 2)
            {
                CustomerOrderCard.Set2x1();
            }
            else
            {
                CustomerOrderCard.Set2x2();
            }

            // Each ingredient is passed as its enum number, in the order the switch added it.
            for (int i = 0; i < ingredientsNeeded.Count; i++)
            {
                CustomerOrderCard.AddIngredient((int)ingredientsNeeded[i]);
            }
        }

        public void ProgressUpdated(int completedCount)
        {
            _timeSinceLastProgress = _timeManager.GetTime();
            // The extra one in the divisor keeps ingredient progress below 1: with two
            // ingredients, one done gives 0.33 and both give 0.67.
            CurrentProgress = completedCount / ((float)ingredientsNeeded.Count + 1);
            // Once every ingredient is in, the guidance switches to the second explanation.
            if (completedCount == ingredientsNeeded.Count)
            {
                SoftGuidenceText = "MINIGAME_COFFEE_EXPLANATION_2";
            }
        }

        /// <summary>
        /// Drinks with the S suffix add Sugar, and White drinks add Milk last, so the largest order
        /// has three ingredients.
        /// </summary>
        protected override void SpecifyIngredientsNeeded()
        {
            switch (drinkWanted)
            {
                case DrinkType.BlackCoffee:
                    ingredientsNeeded.Add(Ingredient.Coffee);
                    break;
                case DrinkType.BlackCoffeeS:
                    ingredientsNeeded.Add(Ingredient.Coffee);
                    ingredientsNeeded.Add(Ingredient.Sugar);
                    break;
                case DrinkType.WhiteCoffee:
                    ingredientsNeeded.Add(Ingredient.Coffee);
                    ingredientsNeeded.Add(Ingredient.Milk);
                    break;
                case DrinkType.WhiteCoffeeS:
                    ingredientsNeeded.Add(Ingredient.Coffee);
                    ingredientsNeeded.Add(Ingredient.Sugar);
                    ingredientsNeeded.Add(Ingredient.Milk);
                    break;
                case DrinkType.BlackTea:
                    ingredientsNeeded.Add(Ingredient.Tea);
                    break;
                case DrinkType.BlackTeaS:
                    ingredientsNeeded.Add(Ingredient.Tea);
                    ingredientsNeeded.Add(Ingredient.Sugar);
                    break;
                case DrinkType.WhiteTea:
                    ingredientsNeeded.Add(Ingredient.Tea);
                    ingredientsNeeded.Add(Ingredient.Milk);
                    break;
                case DrinkType.WhiteTeaS:
                    ingredientsNeeded.Add(Ingredient.Tea);
                    ingredientsNeeded.Add(Ingredient.Sugar);
                    ingredientsNeeded.Add(Ingredient.Milk);
                    break;
            }
        }

        public override void ServeCustomer()
        {
            base.ServeCustomer();

            _dummyCustomer.AnimationState.SetAnimation(0, "Minigame_Coffe_1", false);
            // With a delay of 0, Idle is queued on the same track to start when the serve
            // animation ends.
            _dummyCustomer.AnimationState.AddAnimation(0, "Idle", false, 0);
        }

        public override void ExitMinigame()
        {
            var data = new Dictionary<string, string>
            {
                { "MinigameType", MinigameType.Coffee.ToString() }
            };
            _statsManager.SendEvent(TrackedEvent.Minigame, data);

            // rt may be null, so it is released and destroyed only when set, before the base exit.
            if (rt != null)
            {
                rt.Release();
                Destroy(rt);
            }

            base.ExitMinigame();
        }

        public new class Factory : Factory<MinigameMakeCoffee>
        {
            [Inject]
            public void Initialise()
            {
            }

            public MinigameMakeCoffee Create(CustomerInstance instance)
            {
                var newMinigame = base.Create();
                return newMinigame;
            }
        }
    }
}
