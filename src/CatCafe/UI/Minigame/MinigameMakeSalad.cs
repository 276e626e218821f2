/*
 * Runs a salad-making minigame: an order is picked at random, turned into a list of required
 * ingredients and shown on the order card, while a preview customer animates alongside. Zenject
 * calls Initialize after injection to find the drop target, guidance arrow, wrong-answer image and
 * draggables by child path. Start then waits one frame, finds the preview pieces and the order
 * card, and calls MakeOrderDecision. MakeOrderDecision clears IngredientsNeeded before
 * SpecifyIngredientsNeeded refills it, so the list and the card describe one order at a time.
 * ProgressUpdated reads that same list to turn a completed count into CurrentProgress, and
 * ExitMinigame logs the minigame type before handing off to the base exit.
 */
using System.Collections;
using System.Collections.Generic;
using CatCafe.Enums;
using CatCafe.Instances;
using Firebase.Analytics;
using Runaway.Extensions;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CatCafe.UI.Minigame
{
    public class MinigameMakeSalad : ServeCustomerMinigame
    {
        /// <summary>
        /// Eleven salad types come before NUM_SALADS, which only bounds the random pick and is
        /// never drawn itself.
        /// </summary>
        public enum SaladType
        {
            VC,
            VE,
            VT,
            VCE,
            VCT,
            VET,
            VCET,
            CE,
            CT,
            CET,
            ET,
            NUM_SALADS
        }

        /// <summary>
        /// The numeric value of each member is what the order card receives, so reordering these
        /// members changes the indices passed to AddIngredient.
        /// </summary>
        public enum Ingredient
        {
            Vinaigrette,
            Capsicum,
            Egg,
            Tomatoes
        }

        public class Factory : Factory<MinigameMakeSalad>
        {
            public MinigameMakeSalad Create(CustomerInstance customer)
            {
                return base.Create();
            }
        }


        SaladType _saladWanted;

        /// <summary>
        /// Refilled on every MakeOrderDecision; any type that can be drawn gives two to four
        /// entries.
        /// </summary>
        public List<Ingredient> IngredientsNeeded = new List<Ingredient>();

        /// <summary>
        /// [Inject] makes Zenject call this after injection, so _localizationManager is already
        /// set; the path strings must match the prefab's child hierarchy.
        /// </summary>
        [Inject]
        public void Initialize()
        {
            // The title is stored as localized text, whereas SoftGuidenceText in this class only
            // ever holds keys.
            TitleText = _localizationManager.GetString("MINIGAME_SALAD_TITLE");

            _targetDragItem = transform.SearchForNamedChild<Image>("Window/Table/SaladBowl");

            _guidanceArrow = transform.SearchForNamedChild<Image>("Window/MakeSaladMGArrow/Image");

            _incorrectFeedback = transform.SearchForNamedChild<Image>("Window/Table/WrongFeedback");

            _draggables = gameObject.GetComponentsInChildren<ServeCustomerMGDraggable>();
        }

        protected override IEnumerator Start() {
            SoftGuidenceText = "MINIGAME_SALAD_EXPLANATION_1";
            yield return null; // To get spine renderer - fucking hack but whatever!
            _dummyCustomer = transform.SearchForNamedChild<SkeletonAnimation>("DummyCustomer");
            // The order card has to be found before MakeOrderDecision below, which calls Set2x1 or
            // Set2x2 and AddIngredient on it.
            CustomerOrderCard = GetComponentInChildren<SaladMGOrder>();
            _rawImage = transform.SearchForNamedChild<RawImage>("RawImage");
            _cam = transform.SearchForNamedChild<Camera>("Cam");
            MakeOrderDecision();
            AssignCustomersSkinToRenderTextureSkin();
            _dummyCustomer.AnimationState.SetAnimation(0, "Idle", true);
            // The Idle loop is set while the preview customer is still hidden, so it is already in
            // place when the object is next activated.
            _dummyCustomer.gameObject.SetActive(false);

            StartCoroutine(WaitToShowCustomer());

            // Five feedback keys are appended to MinigameSuccessText each time Start runs.
            MinigameSuccessText.Add("MINIGAME_SALAD_FEEDBACK_1");
            MinigameSuccessText.Add("MINIGAME_SALAD_FEEDBACK_2");
            MinigameSuccessText.Add("MINIGAME_SALAD_FEEDBACK_3");
            MinigameSuccessText.Add("MINIGAME_SALAD_FEEDBACK_4");
            MinigameSuccessText.Add("MINIGAME_SALAD_FEEDBACK_5");
        }

        public override void MakeOrderDecision()
        {
            base.MakeOrderDecision();
            IngredientsNeeded.Clear();

            // Unity's integer Random.Range excludes its upper bound, so this yields 0 to 10: one
            // of the eleven real types and never NUM_SALADS.
            _saladWanted = (SaladType)UnityEngine.Random.Range((int)SaladType.VC, (int)SaladType.NUM_SALADS);

            SpecifyIngredientsNeeded();

            // Two ingredients use the 2x1 layout and three or four use 2x2; for example VCET adds
            // four entries, so Set2x2 is called and four AddIngredient calls follow.
            if (IngredientsNeeded.Count <= 2)
            {
                CustomerOrderCard.Set2x1();
            }
            else
            {
                CustomerOrderCard.Set2x2();
            }

            for (int i = 0; i < IngredientsNeeded.Count; i++)
            {
                CustomerOrderCard.AddIngredient((int)IngredientsNeeded[i]);
            }
        }

        /// <summary>
        /// Also stamps _timeSinceLastProgress with the current time. Dividing by Count + 1 leaves
        /// one share beyond the last ingredient: with three ingredients, completedCount 3 gives 3 /
        /// 4 = 0.75, and at that count the guidance key switches to the second explanation.
        /// </summary>
        public void ProgressUpdated(int completedCount)
        {
            _timeSinceLastProgress = _timeManager.GetTime();
            CurrentProgress = completedCount / (float)(IngredientsNeeded.Count + 1);

            if (completedCount == IngredientsNeeded.Count)
            {
                SoftGuidenceText = "MINIGAME_SALAD_EXPLANATION_2";
            }
        }

        /// <summary>
        /// Every case appends in enum order (Vinaigrette, Capsicum, Egg, Tomatoes), so the card
        /// always lists ingredients in that order.
        /// </summary>
        protected override void SpecifyIngredientsNeeded()
        {
            switch (_saladWanted)
            {
                case SaladType.CE:
                    IngredientsNeeded.Add(Ingredient.Capsicum);
                    IngredientsNeeded.Add(Ingredient.Egg);
                    break;
                case SaladType.CET:
                    IngredientsNeeded.Add(Ingredient.Capsicum);
                    IngredientsNeeded.Add(Ingredient.Egg);
                    IngredientsNeeded.Add(Ingredient.Tomatoes);
                    break;
                case SaladType.CT:
                    IngredientsNeeded.Add(Ingredient.Capsicum);
                    IngredientsNeeded.Add(Ingredient.Tomatoes);
                    break;
                case SaladType.ET:
                    IngredientsNeeded.Add(Ingredient.Egg);
                    IngredientsNeeded.Add(Ingredient.Tomatoes);
                    break;
                case SaladType.VC:
                    IngredientsNeeded.Add(Ingredient.Vinaigrette);
                    IngredientsNeeded.Add(Ingredient.Capsicum);
                    break;
                case SaladType.VCE:
                    IngredientsNeeded.Add(Ingredient.Vinaigrette);
                    IngredientsNeeded.Add(Ingredient.Capsicum);
                    IngredientsNeeded.Add(Ingredient.Egg);
                    break;
                case SaladType.VCET:
                    IngredientsNeeded.Add(Ingredient.Vinaigrette);
                    IngredientsNeeded.Add(Ingredient.Capsicum);
                    IngredientsNeeded.Add(Ingredient.Egg);
                    IngredientsNeeded.Add(Ingredient.Tomatoes);
                    break;
                case SaladType.VCT:
                    IngredientsNeeded.Add(Ingredient.Vinaigrette);
                    IngredientsNeeded.Add(Ingredient.Capsicum);
                    IngredientsNeeded.Add(Ingredient.Tomatoes);
                    break;
                case SaladType.VE:
                    IngredientsNeeded.Add(Ingredient.Vinaigrette);
                    IngredientsNeeded.Add(Ingredient.Egg);
                    break;
                case SaladType.VET:
                    IngredientsNeeded.Add(Ingredient.Vinaigrette);
                    IngredientsNeeded.Add(Ingredient.Egg);
                    IngredientsNeeded.Add(Ingredient.Tomatoes);
                    break;
                case SaladType.VT:
                    IngredientsNeeded.Add(Ingredient.Vinaigrette);
                    IngredientsNeeded.Add(Ingredient.Tomatoes);
                    break;
                default:
                    IngredientsNeeded.Add(Ingredient.Vinaigrette);
                    break;
            }
        }

        /// <summary>
        /// After the base serve logic, the preview plays Level_Up once on track 0 and queues a
        /// looping Idle behind it.
        /// </summary>
        public override void ServeCustomer()
        {
            base.ServeCustomer();

            _dummyCustomer.AnimationState.SetAnimation(0, "Level_Up", false);
            _dummyCustomer.AnimationState.AddAnimation(0, "Idle", true, 0f);
        }

        /// <summary>
        /// The analytics event is sent first, then rt is released and destroyed when set, and only
        /// then does base.ExitMinigame run.
        /// </summary>
        public override void ExitMinigame()
        {
            Dictionary<string, string> props = new Dictionary<string, string>();
            props.Add("MinigameType", MinigameType.MakeSalad.ToString());
            _statsManager.SendEvent(TrackedEvent.Minigame, props);
            if (rt != null)
            {
                rt.Release();
                Destroy(rt);
            }
            base.ExitMinigame();
        }
    }
}
