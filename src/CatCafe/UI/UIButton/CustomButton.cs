/*
 * Pointer-driven button that invokes a UnityEvent on click, darkens its image on press, and
 * restores the image on release. While the input blocker reports the UI as blocked, click and
 * press are ignored unless this GameObject's name is on the unblocked list. Release is not gated,
 * so the tint is always restored. A click plays the button sound unless PlayButtonSound is off.
 * RegisterEvent swaps in a new event holding only the given handler.
 */
using CatCafe.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using CatCafe.Managers;
using CatCafe.Enums;
using Zenject;

namespace CatCafe.UI.UIButton
{
    public class CustomButton : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
    {
        public delegate void HandleButton();
        public UnityEvent _event;

        public bool changeColourTint = true;
        /// <summary>
        /// Captured once in Awake, so any colour change made to the image later is overwritten on
        /// the next release.
        /// </summary>
        private Color _startingColor;
        private Image _buttonImage;

        private InputBlockerManager _inputBlockerManager;
        private AudioManager _audioManager;

        private AudioEvent soundEventDown = AudioEvent.BasicButtonClick;
        public bool PlayButtonSound = true;

        void Awake()
        {
            _buttonImage = GetComponent<Image>();
            if (_buttonImage != null)
            {
                _startingColor = _buttonImage.color;
            }
        }


        [Inject]
        public void Initialise(InputBlockerManager inputBlockerManager, AudioManager audioManager)
        {
            _inputBlockerManager = inputBlockerManager;
            _audioManager = audioManager;
        }

 

        public void OnPointerClick(PointerEventData eventData)
        {
            // The check matches by GameObject name, so differently placed objects that share a
            // name are treated the same.
            if (_inputBlockerManager.UIBlocked && !_inputBlockerManager.CheckGameObjectInUnblockedList(name))
            {
                return;
            }


            //play sound 
            if(PlayButtonSound)
                _audioManager.PlaySFX(soundEventDown);

            _event.Invoke();
        }
        public void OnPointerDown(PointerEventData eventData)
        {
            if (_inputBlockerManager.UIBlocked && !_inputBlockerManager.CheckGameObjectInUnblockedList(name))
            {
                return;
            }


            if (_buttonImage != null && changeColourTint)
            {
                // RGB is divided by 1.5 and alpha is kept, so (0.9, 0.6, 0.3) becomes (0.6, 0.4,
                // 0.2). The divide works on the current colour, so a second press before a release
                // darkens it further.
                _buttonImage.color = new Color(_buttonImage.color.r / 1.5f, _buttonImage.color.g / 1.5f, _buttonImage.color.b / 1.5f, _buttonImage.color.a);
            }
        }
        public void OnPointerUp(PointerEventData eventData)
        {
            // Not gated by the blocker, so a press made before blocking began still gets its
            // colour restored.
            if (_buttonImage != null && changeColourTint)
            {
                _buttonImage.color = _startingColor;
            }
        }

        public void RegisterEvent(HandleButton handleButton)
        {
            // A new event replaces the existing one, which drops any listeners assigned earlier,
            // including ones set on the component.
            _event = new UnityEvent();
            _event.AddListener(handleButton.Invoke);
        }

        public void SetAudioEvent(AudioEvent audioEvent)
        {
            // While PlayButtonSound is false the call is ignored and the previous sound stays.
            // Turning sound on later plays that earlier sound.
            if(PlayButtonSound)
                soundEventDown = audioEvent;
        }


    }
}
