/*
 * Makes the alpha of every TextMesh and UI Text under this object pulse in a sine wave once the
 * game starts. The component registers itself with StartableManager through injection and caches
 * the text components in Start. When GameStarted arrives, RestartEffect zeroes their alpha,
 * records the start time and launches a coroutine that recomputes alpha every frame. The effect
 * runs only when ColorEbb is set and the component is active and enabled.
 */
using System;
using System.Collections;
using CatCafe.Interfaces;
using CatCafe.Managers;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CatCafe.Effects
{
    /// <summary>
    /// Effects available to the animating of text and text meshes
    /// DO NOT CHANGE THESE VALUES UNLESS YOU KNOW WHAT YOU ARE DOING
    /// </summary>
    public class TextEffects : MonoBehaviour, IGameStartable
    {

        #region Setup

        public bool ColorEbb;
        public bool IsChild;

        private TextMesh[] _textMeshes;
        private Text[] _uiTexts;
        private DateTime _startTime;

        /// <summary>
        /// Alpha is 0.4·sin(2t) + 0.6, so it swings between 0.2 and 1.0, with one full cycle every
        /// π seconds (about 3.14 s).
        /// </summary>
        private float _amplitude = 0.4f;
        private float _frequency = 2f;
        private float _yOffset = 0.6f;

        [Inject]
        private void Initialise(StartableManager startableManager)
        {
            startableManager.RegisterForStartup(this);
        }

        private void Start()
        {
            // If GameStarted arrives before Start has run, both arrays are still null, and the
            // null checks in the routine and in Reset leave the texts untouched.
            _textMeshes = GetComponentsInChildren<TextMesh>();
            _uiTexts = GetComponentsInChildren<Text>();
        }

        public void GameStarted()
        {
            RestartEffect();
        }

        #endregion

        #region Effect Types

        /// <summary>
        /// Restarts an effect based on the "ColorEbb" bool
        /// </summary>
        public void RestartEffect()
        {
            if (ColorEbb && isActiveAndEnabled)
            {
                Reset();
                StartCoroutine(ColorEbbRoutine());
            }
        }

        /// <summary>
        /// Color Ebb for the attached color mesh
        /// </summary>
        private IEnumerator ColorEbbRoutine()
        {
            while (true)
            {
                // Elapsed time comes from DateTime.Now, so Time.timeScale does not affect it. At t
                // = 0 alpha is 0.6, and at t ≈ 0.785 s sin(π/2) = 1, giving alpha 1.0.
                var newAlpha = _amplitude * Mathf.Sin((float)
                (DateTime.Now - _startTime).TotalSeconds * _frequency) + _yOffset;

                if (_textMeshes != null)
                {
                    foreach (var textMesh in _textMeshes)
                    {
                        var color = textMesh.color;
                        textMesh.color = new Color(color.r, color.g, color.b, newAlpha);
                    }
                }

                if (_uiTexts != null)
                {
                    foreach (var uiText in _uiTexts)
                    {
                        var color = uiText.color;
                        uiText.color = new Color(color.r, color.g, color.b, newAlpha);
                    }
                }
                // Resumes on the next frame; the loop has no exit of its own and runs until Unity
                // stops the coroutine.
                yield return null;
            }
        }

        #endregion

        /// <summary>
        /// Resets the text 
        /// </summary>
        public void Reset()
        {
            if (_textMeshes != null)
            {
                foreach (var textMesh in _textMeshes)
                {
                    var color = textMesh.color;
                    textMesh.color = new Color(color.r, color.g, color.b, 0);
                }
            }

            if (_uiTexts != null)
            {
                foreach (var uiText in _uiTexts)
                {
                    var color = uiText.color;
                    uiText.color = new Color(color.r, color.g, color.b, 0);
                }
            }
            // Restarting the clock puts the wave back at phase zero, so the first frame after a
            // reset shows alpha 0.6, not 0.
            _startTime = DateTime.Now;
        }
    }
}
