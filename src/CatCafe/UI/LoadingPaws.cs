/*
 * Plays a looping wave over every Graphic under this object, including the object itself: paws
 * appear one after another, each stays visible, then fades out, and the wave repeats. Show
 * activates the object and restarts the loop; Hide stops the loop and deactivates the object.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace CatCafe.UI
{
    public class LoadingPaws : MonoBehaviour
    {
        UnityEngine.UI.Graphic[] _elements;

        [Tooltip("The delay between each paw showing")]
        public float DelayBetweenShow = 0.33f;

        [Tooltip("The time each paw is visible before it begins to fade out")]
        public float DelayBeforeEvaporate = 1.0f;

        [Tooltip("The amount of time it takes each paw to fade out")]
        public float EvaporationDuration = 1.0f;


        void Awake()
        {
            _elements = GetComponentsInChildren<UnityEngine.UI.Graphic>();
        }

        public void Show()
        {
            gameObject.SetActive(true);

            StartAnimation();
        }

        public void Hide()
        {
            StopAnimation();
            gameObject.SetActive(false);
        }

        void StartAnimation()
        {
            // Stopping first keeps a repeated Show from running two loops at once.
            StopAnimation();
            StartCoroutine(DoAnimate());
        }

        void StopAnimation()
        {
            StopAllCoroutines();
        }


        IEnumerator DoAnimate()
        {
            while (true)
            {
                for (int i = 0; i < _elements.Length; i++)
                {
                    var s = DOTween.Sequence();
                    // Each later paw is made invisible at once and held back DelayBetweenShow
                    // times its index, so with the defaults the second paw appears at 0.33 s and
                    // the third at 0.66 s.
                    if (i > 0)
                    {
                        s.Append(_elements[i].DOFade(0.0f, 0.0f));
                        s.AppendInterval(DelayBetweenShow * i);
                    }
                    s.Append(_elements[i].DOFade(1.0f, 0.0f));
                    s.AppendInterval(DelayBeforeEvaporate);
                    s.Append(_elements[i].DOFade(0.0f, EvaporationDuration));
                    s.Play();
                }

                // With three paws and the defaults, the last fade ends at 2.66 s and the wait is
                // 2.99 s, leaving a 0.33 s pause before the next wave.
                yield return new WaitForSeconds(
                    DelayBetweenShow * _elements.Length +
                    DelayBeforeEvaporate +
                    EvaporationDuration);
            }
        }
    }
}
