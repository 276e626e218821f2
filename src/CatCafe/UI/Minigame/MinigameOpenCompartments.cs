/*
 * Runs the chest minigame. Four rewards from a randomly chosen data entry are shuffled into the
 * compartments, and the lid pops off after a second. Opening a compartment closes the lid again
 * and advances the container UI. After each of the first three openings, the close button and a
 * video button priced from ButtonCost appear. A video press grants another opening and lifts the
 * lid, while a close press exits. On the fourth opening, the success text is replaced and the
 * container's close handler is called.
 */
using System.Collections;
using System.Collections.Generic;
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Managers;
using DG.Tweening;
using Runaway.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CatCafe.UI.Minigame
{
    public class MinigameOpenCompartments : MinigameBase
    {
        /// <summary>
        /// Raised with a compartment index; Initialise subscribes OnCompartmentOpenedHandler so
        /// that every opening runs the bookkeeping.
        /// </summary>
        public delegate void CompartmentOpened(int index);

        private MGCompartment[] _compartments;

        private DataManager _dataManager;

        private StatisticsManager _statisticsManager;

        public MinigameContainer MGContainer;

        private ParticleSystem _ps;
        private GameObject Lid;
        /// <summary>
        /// Local position captured at injection; every lid move is an offset from it.
        /// </summary>
        private Vector3 _lidStartingPos;

        private bool _lidMoved = false;

        /// <summary>
        /// The lid sequence in flight, killed at the start of each MoveLid call.
        /// </summary>
        private Sequence currentSequence;


        /// <summary>
        /// Openings allowed: it starts at one and rises by one with each video press or
        /// AllowAnotherOpening call.
        /// </summary>
        public int CanOpenCompartment = 1;
        public CompartmentOpened OnCompartmentOpened;

        /// <summary>
        /// Counts openings and drives both the switch in ChangeMGContainerFromCompartmentOpened and
        /// the progress fraction.
        /// </summary>
        private int _compartmentsOpened;

        private CompartmentMGData _compartmentData;

        [Inject]
        public void Initialise(DataManager dataManager, StatisticsManager statisticsManager)
        {
            _dataManager = dataManager;
            _statisticsManager = statisticsManager;
            OnCompartmentOpened += OnCompartmentOpenedHandler;

            _compartments = transform.GetComponentsInChildren<MGCompartment>();

            Lid = transform.SearchForNamedChild("ChestHolder/Lid").gameObject;
            _lidStartingPos = Lid.transform.localPosition;

            _ps = transform.SearchForNamedChild<ParticleSystem>("ChestHolder/DustParticles");

            TitleText = string.Format(_localizationManager.GetString("MINIGAME_COMPARTMENT_TITLE"));
            SoftGuidenceText = "MINIGAME_COMPARTMENT_EXPLANATION_1";
        }

        private void Start()
        {
            _compartmentData = _dataManager.CompartmentMinigameDataDB.GetRandomItem();

            int i = 0;
            // Four reward indices and four sfx ids; each is removed once drawn, so compartments
            // get distinct values while there are at most four of them.
            List<int> tempRwards = new List<int>() { 0, 1, 2, 3 };
            List<int> rndSFXId = new List<int>() { 0, 1, 2, 3 };

            foreach (var oneCompartment in _compartments)
            {
                //randomly decide which reward is in which compartment
                int rndReward = tempRwards.RandomItem();
                tempRwards.Remove(rndReward);

                //Play random open sfx
                int rndTempSFXId = rndSFXId.RandomItem();
                rndSFXId.Remove(rndTempSFXId);

                // Special is compared with the reward index plus one, so a Special of 3 marks the
                // compartment holding reward 2; i counts compartments in order.
                oneCompartment.SetupCompartment(_compartmentData.Rewards[rndReward], this, rndReward, i, rndTempSFXId, rndReward + 1 == _compartmentData.Special);

                i++;
            }

            // These handlers are removed in OnDestroy, so a later chest round does not run them.
            MGContainer.OnVideoButtonPressed += OnVideoButtonPressedHandler;
            MGContainer.OnCloseButtonPressed += OnCloseButtonPressedHandler;
            MGContainer.SetupExtraUIRewards(_compartments);
            MGContainer.ShowExtraUI();
            // The first lid pop waits one second after setup.
            StartCoroutine(PopOffLidFirstTime());
        }

        private void OnDestroy()
        {
            MGContainer.OnVideoButtonPressed -= OnVideoButtonPressedHandler;
            MGContainer.OnCloseButtonPressed -= OnCloseButtonPressedHandler;
        }

        IEnumerator PopOffLidFirstTime()
        {
            yield return new WaitForSeconds(1f);
            MoveLid(true);
        }

        private void OnVideoButtonPressedHandler()
        {
            // A video press both allows one more opening and lifts the lid again.
            CanOpenCompartment++;
            MoveLid(true);
            _minigameContainer.UpdateSoftGuidanceText("MINIGAME_COMPARTMENT_EXPLANATION_1");
        }

        void OnCloseButtonPressedHandler()
        {
            _minigameContainer.HideVideoMGExtraUI();
            ExitMinigame();
        }

        public override void ExitMinigame()
        {
            // Destroys through the minigame manager directly, without calling base.ExitMinigame.
            _minigameManager.DestroyMinigame(false);
        }

        private void OnCompartmentOpenedHandler(int index)
        {
            _compartmentsOpened++;
            // The lid closes after each opening; within this class it lifts again only on a video
            // press.
            MoveLid(false);
            MGContainer.DimCollectedReward(index);
            ChangeMGContainerFromCompartmentOpened();
            // Two of four compartments opened gives 0.5.
            CurrentProgress = _compartmentsOpened / (float)_compartments.Length;

            _statisticsManager.SendEvent(TrackedEvent.OpenAdCompartment);
        }

        private void ChangeMGContainerFromCompartmentOpened()
        {
            switch (_compartmentsOpened)
            {
                // After the first opening, the guidance depends on whether a video is available;
                // cases 1 to 3 price the video button from ButtonCost indexes 0 to 2.
                case 1:
                    MGContainer.ShowCloseButton();
                    if (MGContainer._videoPlayer.IsVideoAvailable)
                    {
                        SoftGuidenceText = "MINIGAME_COMPARTMENT_EXPLANATION_2";
                        _minigameContainer.UpdateSoftGuidanceText("MINIGAME_COMPARTMENT_EXPLANATION_2");
                    }
                    else
                    {
                        SoftGuidenceText = "MINIGAME_COMPARTMENT_EXPLANATION_3";
                        _minigameContainer.UpdateSoftGuidanceText("MINIGAME_COMPARTMENT_EXPLANATION_3");
                    }

                    MGContainer.ShowVideoButton(_compartmentData.ButtonCost[0]);
                    break;
                case 2:
                    MGContainer.ShowCloseButton();
                    SoftGuidenceText = "MINIGAME_COMPARTMENT_EXPLANATION_3";
                    _minigameContainer.UpdateSoftGuidanceText("MINIGAME_COMPARTMENT_EXPLANATION_3");
                    MGContainer.ShowVideoButton(_compartmentData.ButtonCost[1]);
                    break;
                case 3:
                    MGContainer.ShowCloseButton();
                    SoftGuidenceText = "MINIGAME_COMPARTMENT_EXPLANATION_3";
                    _minigameContainer.UpdateSoftGuidanceText("MINIGAME_COMPARTMENT_EXPLANATION_3");
                    MGContainer.ShowVideoButton(_compartmentData.ButtonCost[2]);
                    break;
                case 4:
                    // With all four open, the success text becomes a single line before the
                    // container's close handler is called.
                    MinigameSuccessText.Clear();
                    MinigameSuccessText.Add("YOU_HAVE_COLLECTED_IT_ALL");

                    _minigameContainer.OnCloseButtonPressed();
                    break;
            }
        }

        public void AllowAnotherOpening()
        {
            CanOpenCompartment++;
        }

        public class Factory : Factory<MinigameOpenCompartments>
        {
            private DataManager _dataManager;

            [Inject]
            public void Initialise(DataManager dataManager)
            {
                _dataManager = dataManager;
            }

            public MinigameOpenCompartments Create()
            {
                var newMinigame = base.Create();
                return newMinigame;
            }
        }


        public void MoveLid(bool away)
        {
            // Stops the pending steps of any earlier lid move; tweens already started inside its
            // callbacks are separate and keep running.
            currentSequence.Kill();

            if (away)
            {
                Sequence mySequence = DOTween.Sequence();
                currentSequence = mySequence;
                // Opening: a 20-unit lift with dust when the sequence starts, a one-second pause,
                // then the lid slides 400 up and 400 right over 0.75 seconds.
                mySequence.OnStart(() =>
                {
                    Lid.transform.DOLocalMoveY(_lidStartingPos.y + 20f, 0.1f);
                    _ps.Play();
                });
                mySequence.AppendInterval(1f);
                mySequence.AppendCallback(() =>
                {
                    Lid.transform.DOLocalMoveY(_lidStartingPos.y + 400f, 0.75f);
                    Lid.transform.DOLocalMoveX(_lidStartingPos.x + 400f, 0.75f);
                    SoftGuidenceText = "MINIGAME_COMPARTMENT_EXPLANATION_1";
                    _minigameContainer.UpdateSoftGuidanceText("MINIGAME_COMPARTMENT_EXPLANATION_1");
                });
            }
            else
            {
                Sequence mySequence = DOTween.Sequence();
                currentSequence = mySequence;
                mySequence.OnStart(() =>
                {
                });
                // Closing: after 2.2 seconds the lid slides back to its starting x and hovers 20
                // above rest, then 1.1 seconds later drops to rest with a puff of dust.
                mySequence.AppendInterval(2.2f);
                mySequence.AppendCallback(() =>
                {
                    Lid.transform.DOLocalMoveY(_lidStartingPos.y + 20f, 0.75f).SetEase(Ease.OutCubic);
                    Lid.transform.DOLocalMoveX(_lidStartingPos.x, 0.75f).SetEase(Ease.OutCubic);

                });
                mySequence.AppendInterval(1.1f);
                mySequence.AppendCallback(() =>
                {
                    Lid.transform.DOLocalMoveY(_lidStartingPos.y, 0.1f);
                    _ps.Play();
                });
            }
        }
    }
}
