/*
 * Swaps a door sprite between closed and open for a set time, playing an enter or exit sound each
 * time it opens. Injection stores the managers, registers with the startup manager and captures
 * the closed sprite from the child renderer named "Door". GameStarted later loads the open sprite,
 * so openings should come after it. StartOpenDoor drives a coroutine that holds the open sprite
 * for the given time and then restores the closed one.
 */
using System.Collections;
using CatCafe.Enums;
using CatCafe.Interfaces;
using CatCafe.Managers;
using Runaway.Extensions;
using UnityEngine;
using Zenject;

namespace CatCafe.Animators
{
    public class DoorAnimator : RendererBase, IGameStartable
    {
        Coroutine         _doorOpenRoutine;
        SpriteRenderer    _doorRenderer;
        Sprite            _doorClosedSprite;
        Sprite            _doorOpenSprite;

        AudioManager      _audioManager;
        ResourceManager   _resourceManager;
        StartableManager  _startableManager;

        [Inject]
        void Initialize(
            AudioManager     audioManager,
            ResourceManager  resourceManager,
            StartableManager startableManager
        )
        {
            _audioManager        = audioManager;
            _resourceManager     = resourceManager;
            _startableManager    = startableManager;

            _startableManager.RegisterForStartup(this);

            GetReferences();
        }

        void GetReferences()
        {
            _doorRenderer      = this.transform.SearchForNamedChild<SpriteRenderer>("Door");
            // Whatever sprite the renderer shows at injection is treated as the closed look and is
            // restored after every opening.
            _doorClosedSprite  = _doorRenderer.sprite;
        }

        /*
         * Used to start the open coroutine
         */
        public void StartOpenDoor(float duration, bool customerEntering)
        {
            if (_doorOpenRoutine != null)
            {
                // Stopping the running opening first means an earlier coroutine cannot close the
                // door partway through the new one, and the timer starts again from zero.
                StopCoroutine(_doorOpenRoutine);
            }

            _doorOpenRoutine = StartCoroutine(OpenDoor(duration, customerEntering));
        }

        /*
         * Open the door for duration - then close it again
         */
        IEnumerator OpenDoor(float duration, bool customerEntering)
        {
            if (customerEntering)
            {
                _audioManager.PlaySFX(AudioEvent.CustomerEnter);
            }
            else
            {
                _audioManager.PlaySFX(AudioEvent.CustomerExit);
            }

            _doorRenderer.sprite = _doorOpenSprite;

            float timer = 0f;
            // Counts scaled frame time. A duration of zero or less skips the wait, so the door
            // closes in the same frame.
            while (timer < duration)
            {
                timer += Time.deltaTime;
                yield return null;
            }

            _doorRenderer.sprite = _doorClosedSprite;
        }

        /*
         * Called once all other game startable's have finished initialisation
         * so that we can count on the resource manager already having run its own game started
         */
        public void GameStarted()
        {
            _doorOpenSprite = _resourceManager.GetSpriteFromEnvironmentName("RedDoor_1_Open");
        }
    }
}
