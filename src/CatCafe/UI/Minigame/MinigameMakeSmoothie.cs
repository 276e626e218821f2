/*
 * Runs a smoothie-making minigame with the same flow as the other serve-customer minigames: a
 * random drink is picked, mapped to one to four ingredients, and shown on the order card. Zenject
 * calls Initialise after injection to look up the blender target, guidance arrow, wrong-answer
 * image and draggables by child path. Start waits one frame, finds the preview customer, order
 * card, raw image and camera, and only then decides the order. ingredientsNeeded is the shared
 * state: MakeOrderDecision rebuilds it, the card is filled from it, and ProgressUpdated measures
 * completion against its count. ServeCustomer and ExitMinigame add the preview celebration and the
 * analytics event around the base behaviour.
 */
using CatCafe.Enums;
using CatCafe.Instances;
using Firebase.Analytics;
using Runaway.Extensions;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Runaway;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Logger = Runaway.Logger;

namespace CatCafe.UI.Minigame
{
    public class MinigameMakeSmoothie : ServeCustomerMinigame
    {
        /// <summary>
        /// Zenject factory whose Create returns the instance built by the base Create.
        /// </summary>
        public class Factory : Factory<MinigameMakeSmoothie>
        {
            [Inject]
            public void Initialise()
            {               
            }
            public MinigameMakeSmoothie Create(CustomerInstance instance)
            {
                MinigameMakeSmoothie mg = base.Create();
               
                return mg;
            }
        }

        /// <summary>
        /// Fifteen drink types precede NUM_SMOOTHIES, which only bounds the random pick.
        /// </summary>
        public enum SmoothieType
        {
            Sa,
            Pm,
            Ka,
            Bb,
            SaPm,
            SaKa,
            SaBb,
            PmKa,
            PmBb,
            KaBb,
            SaPmKa,
            SaPmBb,
            SaKaBb,
            PmKaBb,
            SaPmKaBb,
            NUM_SMOOTHIES
        }

        /// <summary>
        /// These numeric values are what AddIngredient receives, so the member order decides which
        /// card indices are used.
        /// </summary>
        public enum Ingredient
        {
            SpinachAvo,
            PineMango,
            KiwiApple,
            BananaBerry
        }

        private SmoothieType drinkWanted;
        [HideInInspector]
        public List<Ingredient> ingredientsNeeded = new List<Ingredient>();
        
        /// <summary>
        /// [Inject] makes Zenject call this after injection, so _localizationManager is available;
        /// the path strings must match the prefab's child names.
        /// </summary>
        [Inject]
        public void Initialise()
        {
            TitleText = _localizationManager.GetString("MINIGAME_SMOOTHIE_TITLE");

            _targetDragItem = transform.SearchForNamedChild<Image>("Window/Table/Blender");

            _guidanceArrow = transform.SearchForNamedChild<Image>("Window/MakeSmoothieMGArrow/Image");

            _incorrectFeedback = transform.SearchForNamedChild<Image>("Window/Table/WrongFeedback");

            _draggables = gameObject.GetComponentsInChildren<ServeCustomerMGDraggable>();
        }

        protected override IEnumerator Start()
        {
            SoftGuidenceText = "MINIGAME_SMOOTHIE_EXPLANATION_1";
            yield return null; // To get spine renderer - fucking hack but whatever!
            _dummyCustomer = transform.SearchForNamedChild<SkeletonAnimation>("DummyCustomer");
            // The card must be found here because MakeOrderDecision, two lines down, calls its
            // layout and AddIngredient methods.
            CustomerOrderCard = GetComponentInChildren<SmoothieMGOrder>();
            _rawImage = transform.SearchForNamedChild<RawImage>("RawImage");
            _cam = transform.SearchForNamedChild<Camera>("Cam");
            MakeOrderDecision();
            AssignCustomersSkinToRenderTextureSkin();
            _dummyCustomer.AnimationState.SetAnimation(0, "Idle", true);
            // Idle is set while the preview is still hidden, so it is already looping when the
            // object is next activated.
            _dummyCustomer.gameObject.SetActive(false);

            StartCoroutine(WaitToShowCustomer());

            // Five feedback keys are appended to MinigameSuccessText on each Start.
            MinigameSuccessText.Add("MINIGAME_SMOOTHIE_FEEDBACK_1");
            MinigameSuccessText.Add("MINIGAME_SMOOTHIE_FEEDBACK_2");
            MinigameSuccessText.Add("MINIGAME_SMOOTHIE_FEEDBACK_3");
            MinigameSuccessText.Add("MINIGAME_SMOOTHIE_FEEDBACK_4");
            MinigameSuccessText.Add("MINIGAME_SMOOTHIE_FEEDBACK_5");
        }

        public override void MakeOrderDecision()
        {
            base.MakeOrderDecision();
            ingredientsNeeded.Clear();
            // Integer Random.Range excludes the maximum, so this draws 0 to 14 and never
            // NUM_SMOOTHIES.
            drinkWanted = (SmoothieType)Random.Range(0, (int)SmoothieType.NUM_SMOOTHIES);

            SpecifyIngredientsNeeded();

            // Unlike the salad and sundae, single-ingredient drinks exist here: Sa, Pm, Ka and Bb
            // give a count of 1 and still use the 2x1 layout; three or four ingredients switch to
            // 2x2.
            if (ingredientsNeeded.Count <= 2)
            {
                CustomerOrderCard.Set2x1();
            }
            else
            {
                CustomerOrderCard.Set2x2();
            }

            for (int i = 0; i < ingredientsNeeded.Count; i++)
            {
                CustomerOrderCard.AddIngredient((int)ingredientsNeeded[i]);
            }
        }

        /// <summary>
        /// Resets _timeSinceLastProgress, then scales by Count + 1 so completing every ingredient
        /// stops short of 1: for a two-ingredient drink, completedCount 2 gives 2 / 3 ≈ 0.67, and
        /// that same count swaps the guidance key to the second explanation.
        /// </summary>
        public void ProgressUpdated(int completedCount)
        {
            _timeSinceLastProgress = _timeManager.GetTime();
            CurrentProgress = completedCount / (float)(ingredientsNeeded.Count + 1);

            if (completedCount == ingredientsNeeded.Count)
            {
                SoftGuidenceText = "MINIGAME_SMOOTHIE_EXPLANATION_2";
            }
        }
        /// <summary>
        /// The checks are separate ifs rather than a switch, but drinkWanted equals a single value,
        /// so at most one block appends; each block adds ingredients in enum order (SpinachAvo,
        /// PineMango, KiwiApple, BananaBerry).
        /// </summary>
        protected override void SpecifyIngredientsNeeded()
        {

            if (drinkWanted == SmoothieType.Bb)
            {
                ingredientsNeeded.Add(Ingredient.BananaBerry);
            }
            if (drinkWanted == SmoothieType.Ka)
            {
                ingredientsNeeded.Add(Ingredient.KiwiApple);
            }
            if (drinkWanted == SmoothieType.KaBb)
            {
                ingredientsNeeded.Add(Ingredient.KiwiApple);
                ingredientsNeeded.Add(Ingredient.BananaBerry);
            }
            if (drinkWanted == SmoothieType.Pm)
            {
                ingredientsNeeded.Add(Ingredient.PineMango);
            }
            if (drinkWanted == SmoothieType.PmBb)
            {
                ingredientsNeeded.Add(Ingredient.PineMango);
                ingredientsNeeded.Add(Ingredient.BananaBerry);
            }
            if (drinkWanted == SmoothieType.PmKa)
            {
                ingredientsNeeded.Add(Ingredient.PineMango);
                ingredientsNeeded.Add(Ingredient.KiwiApple);
            }
            if (drinkWanted == SmoothieType.PmKaBb)
            {
                ingredientsNeeded.Add(Ingredient.PineMango);
                ingredientsNeeded.Add(Ingredient.KiwiApple);
                ingredientsNeeded.Add(Ingredient.BananaBerry);
            }
            if (drinkWanted == SmoothieType.Sa)
            {
                ingredientsNeeded.Add(Ingredient.SpinachAvo);
            }
            if (drinkWanted == SmoothieType.SaBb)
            {
                ingredientsNeeded.Add(Ingredient.SpinachAvo);
                ingredientsNeeded.Add(Ingredient.BananaBerry);
            }
            if (drinkWanted == SmoothieType.SaKa)
            {
                ingredientsNeeded.Add(Ingredient.SpinachAvo);
                ingredientsNeeded.Add(Ingredient.KiwiApple);
            }
            if (drinkWanted == SmoothieType.SaKaBb)
            {
                ingredientsNeeded.Add(Ingredient.SpinachAvo);
                ingredientsNeeded.Add(Ingredient.KiwiApple);
                ingredientsNeeded.Add(Ingredient.BananaBerry);
            }
            if (drinkWanted == SmoothieType.SaPm)
            {
                ingredientsNeeded.Add(Ingredient.SpinachAvo);
                ingredientsNeeded.Add(Ingredient.PineMango);
            }
            if (drinkWanted == SmoothieType.SaPmBb)
            {
                ingredientsNeeded.Add(Ingredient.SpinachAvo);
                ingredientsNeeded.Add(Ingredient.PineMango);
                ingredientsNeeded.Add(Ingredient.BananaBerry);
            }
            if (drinkWanted == SmoothieType.SaPmKa)
            {
                ingredientsNeeded.Add(Ingredient.SpinachAvo);
                ingredientsNeeded.Add(Ingredient.PineMango);
                ingredientsNeeded.Add(Ingredient.KiwiApple);
            }
            if (drinkWanted == SmoothieType.SaPmKaBb)
            {
                ingredientsNeeded.Add(Ingredient.SpinachAvo);
                ingredientsNeeded.Add(Ingredient.PineMango);
                ingredientsNeeded.Add(Ingredient.KiwiApple);
                ingredientsNeeded.Add(Ingredient.BananaBerry);
            }
        }

        /// <summary>
        /// Runs the base serve first, then plays Level_Up once on track 0 with a looping Idle
        /// queued after it.
        /// </summary>
        public override void ServeCustomer()
        {
            base.ServeCustomer();

            _dummyCustomer.AnimationState.SetAnimation(0, "Level_Up", false);
            _dummyCustomer.AnimationState.AddAnimation(0, "Idle", true, 0f);
        }

        /// <summary>
        /// Logs the minigame type, releases and destroys rt when set, and calls base.ExitMinigame
        /// last.
        /// </summary>
        public override void ExitMinigame()
        {
            Dictionary<string, string> props = new Dictionary<string, string>();
            props.Add("MinigameType", MinigameType.MakeSmoothie.ToString());
            _statsManager.SendEvent(TrackedEvent.Minigame, props);
            if(rt != null)
            {
                rt.Release();
                Destroy(rt);
            }
            base.ExitMinigame();
        }
    }
}
