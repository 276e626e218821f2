/*
 * Controls a full-screen loading overlay whose graphics fade together and whose paw animation is
 * shown or hidden with it. Show and Hide either fade over FadeDuration through the DoFade
 * coroutine or change alphas and activation at once. The running fade coroutine is kept in _fading
 * so a new call can stop it. Hide does nothing while ForceLoadingScreen is set, which is its
 * default. Start also fills in the account ID and swaps the logo sprite when the localization has
 * a logo entry.
 */
using CatCafe.Managers;
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Runaway.Extensions;
using Zenject;
using CatCafe.Localization;

namespace CatCafe.UI
{
    public class LoadingScreenUI : MonoBehaviour
    {
        [Tooltip("Whether the loading screen should be shown at the start of the scene")]
        public bool ShowOnStart = true;

        [Tooltip("The amount of time it takes for the loading screen to fade out")]
        public float FadeDuration = 1.0f;
        public bool ForceLoadingScreen = true;

        private PlayerAccountManager _playerAccountManager;
        private LocalizationManager _localizationManager;

        /// <summary>
        /// Every Graphic under FadableParent, gathered once in Awake; GetComponentsInChildren skips
        /// inactive ones by default, and elements added later are not faded.
        /// </summary>
        private Graphic[] _fadableElements;
        private Text _userIDText;
        private Image _logo;
        private LoadingPaws _loadingPaws;
        private Coroutine _fading;

        [Inject]
        private void Initialize(
            PlayerAccountManager playerAccountManager, 
            LocalizationManager localizationManager)
        {
            _playerAccountManager = playerAccountManager;
            _localizationManager = localizationManager;
        }

        private void Awake()
        {
            // Cache references to all the elements we need to fade
            Transform fadableParent = transform.SearchForNamedChild("FadableParent");
            _fadableElements = fadableParent.GetComponentsInChildren<Graphic>();

            _loadingPaws = transform.SearchForNamedChild<LoadingPaws>("LoadingPaws");
            _userIDText = transform.SearchForNamedChild<Text>("FadableParent/UserID");
            _logo = transform.SearchForNamedChild<Image>("FadableParent/Title");

        }

        private void Start()
        {
            if (ShowOnStart)
            {
                // Shown without a fade, so the overlay is fully opaque with the paws visible from
                // the start of the scene.
                Show(false, true);
            }

            _userIDText.text = "ID: " + _playerAccountManager.AccountID;


            // The SPRITE_LOGO entry is used as a Resources path, which lets a language replace the
            // logo; without the entry the assigned logo stays.
            if(_localizationManager.DoesKeyExisit("SPRITE_LOGO"))
            {
                _logo.sprite = Resources.Load<Sprite>(_localizationManager.GetString("SPRITE_LOGO"));
            }
            
        }

        public void Show(bool fade, bool showLoadingPaws)
        {
            gameObject.SetActive(true);

            if (fade)
            {
                if (_fading != null)
                {
                    StopCoroutine(_fading);
                }
                
                _fading = StartCoroutine(DoFade(0.0f, 1.0f, () => 
                {
                    // The paws appear only after the fade-in has run for FadeDuration.
                    if (showLoadingPaws)
                    {
                        _loadingPaws.Show();
                    }
                }));
            }
            else
            {
                if (_fading != null)
                {
                    StopCoroutine(_fading);
                    _fading = null;
                }

                // Kills the fade sequences targeted at this screen, so a running fade cannot lower
                // the alphas after they are set to 1.
                this.DOKill();

                SetAlphas(1.0f);

                if (showLoadingPaws)
                {
                    _loadingPaws.Show();
                }
            }
        }

        public void Hide(bool fade)
        {
            // With ForceLoadingScreen on, the overlay stays up whether or not a fade is asked for.
            if (ForceLoadingScreen)
            {
                return;
            }

            // Hiding an already inactive screen is skipped entirely, paws included.
            if (gameObject.activeSelf)
            {
                _loadingPaws.Hide();

                if (fade)
                {
                    if (_fading != null)
                    {
                        StopCoroutine(_fading);
                    }

                    // The object is deactivated only after the fade-out has had its full duration.
                    _fading = StartCoroutine(DoFade(1.0f, 0.0f, () => { gameObject.SetActive(false); }));
                }
                else
                {
                    SetAlphas(0.0f);
                    gameObject.SetActive(false);
                }
            }
        }
        
        private void SetAlphas(float alpha)
        {
            foreach (var element in _fadableElements)
            {
                element.SetAlpha(alpha);
            }
        }

        private IEnumerator DoFade(float start, float end, System.Action onCompleteCallback = null)
        {
            // The tweens run by themselves; StopCoroutine ends only the wait and callback, not a
            // running fade. The sequence is targeted at this screen so that DOKill can stop it.
            Sequence sequence = DOTween.Sequence().SetTarget(this);

            foreach (var element in _fadableElements)
            {
                // Each element jumps to the start alpha first, so a fade always covers the full
                // range, for example 1 to 0, whatever alpha the element had.
                element.SetAlpha(start);
                sequence.Join(element.DOFade(end, FadeDuration));
            }

            // The callback waits the same FadeDuration as the tweens, so it runs when they are due
            // to end.
            yield return new WaitForSeconds(FadeDuration);

            if (onCompleteCallback != null)
            {
                onCompleteCallback.Invoke();
            }
        }
    }
}
