/*
 * Runs the cat-brushing minigame. A Spine cat rig holds a pose picked at random from three brush
 * types. StartPatting swaps it to a rub animation and StopPatting swaps it back to the pose, while
 * a slider fills as cleanliness is added. When the slider reaches its maximum, the cat plays a
 * success animation, a sound plays and the minigame exits. The factory sets ReferenceCat right
 * after creation, and Start later reads it for the title and skin.
 */
using System.Collections;
using System.Collections.Generic;
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Managers;
using Runaway.Extensions;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using AudioManager = CatCafe.Managers.AudioManager;

namespace CatCafe.UI.Minigame
{
    public class MinigameBrushCat : MinigameBase
    {
        /// <summary>
        /// Filled in Start from ReferenceCat's data and used for the title's cat name and the Spine
        /// skin.
        /// </summary>
        public CatItemData CatData;
        public CatInstance ReferenceCat;
        /// <summary>
        /// Set by CompletedTask and never cleared here.
        /// </summary>
        public bool GameOver = false;

        public enum CatBrushType
        {
            NeckRub,
            BellyRub,
            HeadRub
        }

        /// <summary>
        /// Picked once in Start and used as the key for all three animation maps, so every
        /// CatBrushType needs an entry in each map.
        /// </summary>
        private CatBrushType _brushType;

        private DataManager _dataManager;
        private AudioManager _audioManager;
        private Slider cleanlinessSlider;
        private SkeletonAnimation _dummyCat;
        /// <summary>
        /// Resting pose for each brush type, shown at the start and again after each pat ends.
        /// </summary>
        private Dictionary<CatBrushType, string> _preAnimations;
        private Dictionary<CatBrushType, List<string>> _rubAnimations;
        private Dictionary<CatBrushType, string> _successAnimations;

        /// <summary>
        /// The maps are built in the constructor, so they exist before injection and Start use
        /// them.
        /// </summary>
        public MinigameBrushCat()
        {
            _preAnimations = new Dictionary<CatBrushType, string>
            {
                { CatBrushType.BellyRub, "Minigame_Belly_Rub_Pre" },
                { CatBrushType.NeckRub, "Minigame_Neck_Rub_Pre" },
                { CatBrushType.HeadRub, "Idle_Sad" }
            };
            _rubAnimations = new Dictionary<CatBrushType, List<string>>
            {
                { CatBrushType.BellyRub, new List<string> { "Minigame_Belly_Rub" } },
                { CatBrushType.NeckRub, new List<string> { "Minigame_Neck_Rub" } },
                {
                    CatBrushType.HeadRub, new List<string>
                    {
                        "Minigame_Brush",
                        "Minigame_Brush_2",
                        "Minigame_Brush_3",
                        "Minigame_Brush_4",
                        "Minigame_Brush_5"
                    }
                }
            };
            _successAnimations = new Dictionary<CatBrushType, string>
            {
                { CatBrushType.BellyRub, "Minigame_Belly_Rub_Post" },
                { CatBrushType.NeckRub, "Minigame_Neck_Rub_Post" },
                { CatBrushType.HeadRub, "Sit_Knead" }
            };
        }

        [Inject]
        private void Initialize(DataManager dataManager, AudioManager audioManager)
        {
            _dataManager = dataManager;
            _audioManager = audioManager;
            // The slider is found even when inactive and is zeroed so progress starts empty.
            cleanlinessSlider = GetComponentInChildren<Slider>(true);
            cleanlinessSlider.value = 0;
            _dummyCat =
                gameObject.transform.SearchForNamedChild<SkeletonAnimation>("DummyCat");
            // The rig stays disabled until WaitToShowCat enables it 0.15 seconds after Start.
            _dummyCat.enabled = false;
        }

        void Start()
        {
            CatData = ReferenceCat.Data as CatItemData;
            var title = _localizationManager.GetString("MINIGAME_CAT_TITLE");
            var catName = _localizationManager.GetString(CatData.Name);
            TitleText = string.Format(title, catName);

            // Picks one brush type at random for this round; the same type is used until the
            // minigame ends.
            _brushType = new List<CatBrushType>
                { CatBrushType.BellyRub, CatBrushType.NeckRub, CatBrushType.HeadRub }.RandomItem();
            var defaultMix = _dummyCat.AnimationState.Data.DefaultMix;
            // The mix is set to zero so the first pose appears at once with no blend, then the
            // previous default is restored for later changes.
            _dummyCat.AnimationState.Data.DefaultMix = 0;
            _dummyCat.AnimationState.SetAnimation(0, _preAnimations[_brushType], true);
            _dummyCat.AnimationState.Data.DefaultMix = defaultMix;
            // The skin is chosen by the cat data's resource tag.
            _dummyCat.Skeleton.SetSkin(CatData.ResourceTag);
            StartCoroutine(WaitToShowCat());
            SoftGuidenceText = "MINIGAME_CAT_EXPLANATION";
            MinigameSuccessText.Add("MINIGAME_CAT_FEEDBACK_1");
            MinigameSuccessText.Add("MINIGAME_CAT_FEEDBACK_2");
            MinigameSuccessText.Add("MINIGAME_CAT_FEEDBACK_3");
        }

        public override void BeginMinigame()
        {
            base.BeginMinigame();
            // After the base setup, the start is passed on to the child cat component.
            var cat = gameObject.GetComponentInChildren<MinigameBrushCatMGCat>();
            cat.BeginMinigame();
        }


        private IEnumerator WaitToShowCat()
        {
            yield return new WaitForSeconds(0.15f);
            _dummyCat.enabled = true;
        }


        /// <summary>
        /// Runs once: MinigameBrushCatMGCat stops calling addCleanliness when GameOver is set.
        /// </summary>
        public void CompletedTask()
        {
            GameOver = true;

            // The success animation plays at 0.85 speed.
            _dummyCat.AnimationState.TimeScale = 0.85f;
            _dummyCat.AnimationState.SetAnimation(0, _successAnimations[_brushType], true);
            _audioManager.PlaySFX(AudioEvent.CatNoise);
            ExitMinigame();
        }

        public override void ExitMinigame()
        {
            var data = new Dictionary<string, string>
            {
                { "MinigameType", MinigameType.Brush.ToString() }
            };
            _statsManager.SendEvent(TrackedEvent.Minigame, data);

            // The rig outlives the exit by 3.9 seconds, so the success animation started in
            // CompletedTask stays visible.
            Destroy(_dummyCat.gameObject, 3.9f);

            base.ExitMinigame();
        }


        public void addCleanliness(float amount)
        {
            cleanlinessSlider.value += amount;
            // Progress is the value over the maximum: with a maximum of 100 and a value of 40 it
            // is 0.4. The win check runs after every add.
            CurrentProgress = cleanlinessSlider.value / cleanlinessSlider.maxValue;
            CheckForWin();
        }

        public void CheckForWin()
        {
            // Uses >= so an add that overshoots the maximum still wins.
            if (cleanlinessSlider.value >= cleanlinessSlider.maxValue)
            {
                CompletedTask();
            }
        }

        public void StartPatting()
        {
            _audioManager.PlaySFX(AudioEvent.Grooming);
            // HeadRub picks one of five brush animations on each pat; the other types have one
            // each. The progress timer is reset so patting counts as activity.
            _dummyCat.AnimationState.SetAnimation(0, _rubAnimations[_brushType].RandomItem(), true);
            _timeSinceLastProgress = _timeManager.GetTime();
        }

        public void StopPatting()
        {
            var defaultMix = _dummyCat.AnimationState.Data.DefaultMix;
            // Blends back to the pose over 0.1 seconds, then the default mix is restored.
            _dummyCat.AnimationState.Data.DefaultMix = 0.1f;
            _dummyCat.AnimationState.SetAnimation(0, _preAnimations[_brushType], true);
            _dummyCat.AnimationState.Data.DefaultMix = defaultMix;
            _timeSinceLastProgress = _timeManager.GetTime();
        }

        public class Factory : Factory<MinigameBrushCat>
        {
            /// <summary>
            /// ReferenceCat is set after injection but before Start, which reads it.
            /// </summary>
            public MinigameBrushCat Create(CatInstance referenceCat)
            {
                var newMinigame = base.Create();
                newMinigame.ReferenceCat = referenceCat;
                return newMinigame;
            }
        }
    }
}
