/*
 * Runs a sundae-making minigame: one of eleven sundae types is drawn, expanded into two to four
 * toppings, and shown on the order card next to an animated preview customer. Zenject calls
 * Initialise after injection to look up the sundae drop target, guidance arrow, wrong-answer image
 * and draggables. Start waits one frame, gathers the preview and card components, and then decides
 * the order, which clears and refills IngredientsNeeded before filling the card from it.
 * ProgressUpdated turns a completed count into CurrentProgress against that list. ExitMinigame
 * sends the analytics event before the base exit runs.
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
    public class MinigameMakeSundae : ServeCustomerMinigame
    {
        /// <summary>
        /// Zenject factory; its parameterless Create returns the base-created instance.
        /// </summary>
        public class Factory : Factory<MinigameMakeSundae>
        {
            public MinigameMakeSundae Create()
            {
                return base.Create();
            }
        }

        /// <summary>
        /// Values are written out explicitly, and NUM_SUNDAES = 11 bounds the random draw.
        /// </summary>
        public enum SundaeType
        {
            CW = 0,
            CCh = 1,
            CCa = 2,
            CWCh = 3,
            CWCa = 4,
            CWChCa = 5,
            CChCa = 6,
            WCh = 7,
            WCa = 8,
            WChCa = 9,
            ChCa = 10,
            NUM_SUNDAES = 11
        }

        /// <summary>
        /// The explicit values are the indices passed to AddIngredient on the order card.
        /// </summary>
        public enum Ingredient
        {
            ChocSauce = 0,
            Wafers = 1,
            Cherries = 2,
            Candy = 3
        }


        SundaeType _sundaeWanted;

        /// <summary>
        /// Cleared and refilled on each MakeOrderDecision; every type drawn yields two to four
        /// entries.
        /// </summary>
        public List<Ingredient> IngredientsNeeded = new List<Ingredient>();


        /// <summary>
        /// Zenject calls this after injection, so _localizationManager is set; the lookups depend
        /// on the prefab's child paths.
        /// </summary>
        [Inject]
        public void Initialise()
        {
            TitleText = _localizationManager.GetString("MINIGAME_SUNDAE_TITLE");

            _targetDragItem = transform.SearchForNamedChild<Image>("Window/Table/Sundae");

            _guidanceArrow = transform.SearchForNamedChild<Image>("Window/MakeSundaeMGArrow/Image");

            _incorrectFeedback = transform.SearchForNamedChild<Image>("Window/Table/WrongFeedback");

            _draggables = gameObject.GetComponentsInChildren<ServeCustomerMGDraggable>();
        }

        protected override IEnumerator Start()
        {
            SoftGuidenceText = "MINIGAME_SUNDAE_EXPLANATION_1";
            yield return null; // To get spine renderer - fucking hack but whatever!
            _dummyCustomer = transform.SearchForNamedChild<SkeletonAnimation>("DummyCustomer");
            // Needed before MakeOrderDecision, which sets the card layout and adds ingredients to
            // it.
            CustomerOrderCard = GetComponentInChildren<SundaeMGOrder>();
            _rawImage = transform.SearchForNamedChild<RawImage>("RawImage");
            _cam = transform.SearchForNamedChild<Camera>("Cam");
            MakeOrderDecision();
            AssignCustomersSkinToRenderTextureSkin();
            _dummyCustomer.AnimationState.SetAnimation(0, "Idle", true);
            // Idle is set while the preview is hidden, so the loop is already running when it is
            // next activated.
            _dummyCustomer.gameObject.SetActive(false);

            StartCoroutine(WaitToShowCustomer());

            MinigameSuccessText.Add("MINIGAME_SUNDAE_FEEDBACK_1");
            MinigameSuccessText.Add("MINIGAME_SUNDAE_FEEDBACK_2");
            MinigameSuccessText.Add("MINIGAME_SUNDAE_FEEDBACK_3");
            MinigameSuccessText.Add("MINIGAME_SUNDAE_FEEDBACK_4");
            MinigameSuccessText.Add("MINIGAME_SUNDAE_FEEDBACK_5");
        }

        public override void MakeOrderDecision()
        {
            base.MakeOrderDecision();

            IngredientsNeeded.Clear();

            // The integer overload excludes its maximum, so this picks 0 to 10, covering every
            // case in the switch below.
            _sundaeWanted = (SundaeType)UnityEngine.Random.Range((int)SundaeType.CW, (int)SundaeType.NUM_SUNDAES);

            SpecifyIngredientsNeeded();

            // Two toppings use 2x1 and three or four use 2x2; for example CWChCa (5) adds four
            // entries, giving Set2x2 and four AddIngredient calls.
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
        /// Resets _timeSinceLastProgress; the extra 1 in the divisor leaves a share beyond the last
        /// topping, so with four toppings completedCount 4 gives 4 / 5 = 0.8, and that count
        /// switches guidance to the second explanation.
        /// </summary>
        public void ProgressUpdated(int completedCount)
        {
            _timeSinceLastProgress = _timeManager.GetTime();
            CurrentProgress = completedCount / (float)(IngredientsNeeded.Count + 1);

            if (completedCount == IngredientsNeeded.Count)
            {
                SoftGuidenceText = "MINIGAME_SUNDAE_EXPLANATION_2";
            }
        }

        /// <summary>
        /// Each of the eleven types has a case, and each case appends toppings in enum order
        /// (ChocSauce, Wafers, Cherries, Candy).
        /// </summary>
        protected override void SpecifyIngredientsNeeded()
        {
            switch (_sundaeWanted)
            {
                case SundaeType.CCa:
                    IngredientsNeeded.Add(Ingredient.ChocSauce);
                    IngredientsNeeded.Add(Ingredient.Candy);
                    break;
                case SundaeType.CCh:
                    IngredientsNeeded.Add(Ingredient.ChocSauce);
                    IngredientsNeeded.Add(Ingredient.Cherries);
                    break;
                case SundaeType.CChCa:
                    IngredientsNeeded.Add(Ingredient.ChocSauce);
                    IngredientsNeeded.Add(Ingredient.Cherries);
                    IngredientsNeeded.Add(Ingredient.Candy);
                    break;
                case SundaeType.ChCa:
                    IngredientsNeeded.Add(Ingredient.Cherries);
                    IngredientsNeeded.Add(Ingredient.Candy);
                    break;
                case SundaeType.CW:
                    IngredientsNeeded.Add(Ingredient.ChocSauce);
                    IngredientsNeeded.Add(Ingredient.Wafers);
                    break;
                case SundaeType.CWCa:
                    IngredientsNeeded.Add(Ingredient.ChocSauce);
                    IngredientsNeeded.Add(Ingredient.Wafers);
                    IngredientsNeeded.Add(Ingredient.Candy);
                    break;
                case SundaeType.CWCh:
                    IngredientsNeeded.Add(Ingredient.ChocSauce);
                    IngredientsNeeded.Add(Ingredient.Wafers);
                    IngredientsNeeded.Add(Ingredient.Cherries);
                    break;
                case SundaeType.CWChCa:
                    IngredientsNeeded.Add(Ingredient.ChocSauce);
                    IngredientsNeeded.Add(Ingredient.Wafers);
                    IngredientsNeeded.Add(Ingredient.Cherries);
                    IngredientsNeeded.Add(Ingredient.Candy);
                    break;
                case SundaeType.WCa:
                    IngredientsNeeded.Add(Ingredient.Wafers);
                    IngredientsNeeded.Add(Ingredient.Candy);
                    break;
                case SundaeType.WCh:
                    IngredientsNeeded.Add(Ingredient.Wafers);
                    IngredientsNeeded.Add(Ingredient.Cherries);
                    break;
                case SundaeType.WChCa:
                    IngredientsNeeded.Add(Ingredient.Wafers);
                    IngredientsNeeded.Add(Ingredient.Cherries);
                    IngredientsNeeded.Add(Ingredient.Candy);
                    break;

            }
        }

        /// <summary>
        /// After the base serve, Level_Up plays once on track 0 and a looping Idle is queued to
        /// follow it.
        /// </summary>
        public override void ServeCustomer()
        {
            base.ServeCustomer();

            _dummyCustomer.AnimationState.SetAnimation(0, "Level_Up", false);
            _dummyCustomer.AnimationState.AddAnimation(0, "Idle", true, 0f);
        }

        /// <summary>
        /// The event is sent, rt is released and destroyed when set, and base.ExitMinigame runs
        /// last.
        /// </summary>
        public override void ExitMinigame()
        {
            Dictionary<string, string> props = new Dictionary<string, string>();
            props.Add("MinigameType", MinigameType.MakeSundae.ToString());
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
