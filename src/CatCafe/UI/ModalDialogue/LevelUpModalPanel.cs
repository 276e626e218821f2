/*
 * Shows the level-up modal: the container and its pole slide in from OffScreenPosition while the
 * container swings through shrinking rotations. Fourteen lightbulb glows blink in staggered
 * endless loops. AnimateOut slides both pieces back off, kills the recorded loops and deactivates
 * the panel. SetModalDialogueFields fills the level label and three reward slots from a
 * LevelUpModalBase. References are gathered once, when Zenject calls Initialize, before the back
 * button is registered.
 */
using CatCafe.Behaviours;
using CatCafe.Enums;
using CatCafe.Managers;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using CatCafe.UIControllers;
using CatCafe.Localization;
using Runaway.Extensions;
using Zenject;

namespace CatCafe.UI.ModalDialogue
{
    public class LevelUpModalPanel : ModalDialoguePanel
    {
        private Text _level;
        private LocalizedText _localizedLevel;

        private Text _rewardDescription1;
        private Image _rewardSprite1;

        private Text _rewardDescription2;
        private Image _rewardSprite2;

        private Text _rewardDescription3;
        private Image _rewardSprite3;

        private GameObject _container;
        private List<Image> _lightbulbGlows;
        private List<Sequence> _activeSequences;
        private GameObject _levelPole;

        /// <summary>
        /// These are local x positions; in both animations the container sits at y 490 and the pole
        /// at y 480.
        /// </summary>
        public float OffScreenPosition;
        public float OnScreenPosition;
        public float RotationCap = 15f;

        [Inject]
        void Initialize(BackButtonManager backButtonManager)
        {
            GetReferencesInternal();
            InitialiseBackButton(backButtonManager, "LevelUpModal", 300);
        }

        void Start()
        {
        }

        void GetReferencesInternal()
        {
            _container = transform.SearchForNamedChild("Container").gameObject;

            _level = _container.transform.SearchForNamedChild<Text>("Level");
            _localizedLevel = _level.GetComponent<LocalizedText>();

            _rewardDescription1 = _container.transform.SearchForNamedChild<Text>("Boxes/Box/ItemName");
            _rewardSprite1 = _container.transform.SearchForNamedChild<Image>("Boxes/Box/ItemImage");

            _rewardDescription2 = _container.transform.SearchForNamedChild<Text>("Boxes/Box2/ItemName");
            _rewardSprite2 = _container.transform.SearchForNamedChild<Image>("Boxes/Box2/ItemImage");

            _rewardDescription3 = _container.transform.SearchForNamedChild<Text>("Boxes/Box3/ItemName");
            _rewardSprite3 = _container.transform.SearchForNamedChild<Image>("Boxes/Box3/ItemImage");

            _levelPole = transform.SearchForNamedChild("Pole").gameObject;

            _lightbulbGlows = new List<Image>();
            // Runs i from 1 to 14, so the glows "Glow1" to "Glow14" are collected.
            for (int i = 1; i < 15; i++)
            {
                _lightbulbGlows.Add(_container.transform.SearchForNamedChild<Image>("Glow" + i, true));
            }

            _activeSequences = new List<Sequence>();

            AnimationSpeed = 5f;
        }

        public override IEnumerator AnimateIn()
        {
            _audioManager.PlaySFX(AudioEvent.LevelUp);
            _audioManager.PlaySFX(this.SoundEventIn);

            _container.transform.localPosition = new Vector3(OffScreenPosition, 490, 0);
            _levelPole.transform.localPosition = new Vector3(OffScreenPosition, 480, 0);

            // This tilt to -RotationCap runs alongside the sequence, during its first 0.4 seconds.
            _container.transform.DORotate(new Vector3(0, 0, -RotationCap), 0.4f).SetEase(Ease.OutQuad);

            Sequence s = DOTween.Sequence();
            // The callback starts both 0.5-second slides at once, and the following interval waits
            // them out before the swing begins.
            s.AppendCallback(() =>
            {
                _container.transform.DOLocalMove(new Vector3(OnScreenPosition, 490, 0), 0.5f);
                _levelPole.transform.DOLocalMove(new Vector3(OnScreenPosition, 480, 0), 0.5f);
                return;
            });
            s.AppendInterval(0.5f);
            // Each step swings back with less amplitude. With RotationCap 15 the angles go 15, -5,
            // 2.5, about -1.67 and finally 0, and the whole sequence takes 0.5 + 0.4 + 4 × 0.3 =
            // 2.1 seconds.
            s.Append(_container.transform.DORotate(new Vector3(0, 0, RotationCap), 0.4f).SetEase(Ease.OutQuad));
            s.Append(_container.transform.DORotate(new Vector3(0, 0, -(RotationCap / 3)), 0.3f).SetEase(Ease.InOutQuad));
            s.Append(_container.transform.DORotate(new Vector3(0, 0, (RotationCap / 6)), 0.3f).SetEase(Ease.InOutQuad));
            s.Append(_container.transform.DORotate(new Vector3(0, 0, -(RotationCap / 9)), 0.3f).SetEase(Ease.InOutQuad));
            s.Append(_container.transform.DORotate(new Vector3(0, 0, 0), 0.3f).SetEase(Ease.OutBack));

            s.Play();

            startLightbulbSeqeunce();

            yield return s.WaitForCompletion();
        }

        private void startLightbulbSeqeunce()
        {
            float numMiniGames = 3.5f;

            float fadeInTime = 0.1f;
            float onTime = 0.2f;
            float fadeOutTime = 0.3f;
            float offTime = 0.1f;
            // One blink is 0.1 + 0.2 + 0.3 = 0.6 seconds lit plus 0.1 seconds dark, so each loop
            // lasts 0.7 seconds.
            float totalLightbulbTime = fadeInTime + onTime + fadeOutTime;
            float startDelay = 0.3f;

            int i = 0;

            foreach (var glow in _lightbulbGlows)
            {
                glow.DOFade(0, 0);

                Sequence s = DOTween.Sequence();
                // Start delays step by 0.7 / 3.5 = 0.2 seconds, and the float i % 3.5 wraps every
                // seven bulbs. Bulbs 0 to 6 start at 0.3, 0.5, 0.7, 0.9, 0.4, 0.6 and 0.8 seconds,
                // and bulb 7 starts again at 0.3.
                s.AppendInterval(startDelay + ((totalLightbulbTime + offTime) / numMiniGames) * (i % numMiniGames));
                s.OnComplete(() =>
                {
                    Sequence s1 = DOTween.Sequence();
                    s1.Append(glow.DOFade(0.8f, fadeInTime));
                    s1.AppendInterval(onTime);
                    s1.Append(glow.DOFade(0, fadeOutTime));
                    s1.AppendInterval(offTime);
                    // Loops forever, fading to 0.8 alpha and back. It is added to _activeSequences
                    // only once its delay completes, and stopLightbulbSeqeunce kills it.
                    s1.SetLoops(-1);

                    _activeSequences.Add(s1);
                });

                i++;
            }
        }

        private void stopLightbulbSeqeunce()
        {
            foreach (var seq in _activeSequences)
            {
                if (seq != null)
                {
                    seq.Kill();
                }
            }
            _activeSequences.Clear();
        }
 
        public override IEnumerator AnimateOut(ModalDialogueController modalDialogueController)
        {
            _container.transform.DOLocalMove(new Vector3(OffScreenPosition, 490, 0), 0.5f);
            _levelPole.transform.DOLocalMove(new Vector3(OffScreenPosition, 480, 0), 0.5f);

            // Tilts the opposite way to the entry tilt while the pieces slide off.
            _container.transform.DORotate(new Vector3(0, 0, RotationCap), 0.25f).SetEase(Ease.OutQuad);

            // The wait matches the 0.5-second slide, so the lights stop and the panel hides only
            // after the slide has finished.
            yield return new WaitForSeconds(0.5f);

            stopLightbulbSeqeunce();

            gameObject.SetActive(false);
        }

        public override void SetModalDialogueFields(ModalDialogueBase modalDialogue)
        {
            // The as-cast yields null for a dialogue that is not a LevelUpModalBase, and the field
            // reads below would then throw.
            var levelUpModalPanelBase = modalDialogue as LevelUpModalBase;


            // The level number is appended after the localized "LEVEL" key is set, so for level 7
            // the label ends with " 7".
            _localizedLevel.SetKeyAndUpdate("LEVEL");
            _level.text += " " + levelUpModalPanelBase.Level;
            _rewardDescription1.text = levelUpModalPanelBase.RewardDescription1;
            _rewardSprite1.sprite = levelUpModalPanelBase.RewardSprite1;

            _rewardDescription2.text = levelUpModalPanelBase.RewardDescription2;
            _rewardSprite2.sprite = levelUpModalPanelBase.RewardSprite2;

            _rewardDescription3.text = levelUpModalPanelBase.RewardDescription3;
            _rewardSprite3.sprite = levelUpModalPanelBase.RewardSprite3;

            _denyButton.SetActive(modalDialogue.CanDeny);
        }
    }
}
