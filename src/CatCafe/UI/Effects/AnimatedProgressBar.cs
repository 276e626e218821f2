using System.Collections;
using Runaway.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace CatCafe.UI.Effects
{
    /// <summary>
    /// Progress bar whose fill (StaticBar, a filled Image) is either set at once or run from one
    /// value to another over time; a later call cancels a running animation.
    /// </summary>
    public class AnimatedProgressBar : MonoBehaviour
    {
        public Image StaticBar;

        private int _animation;

        private void Awake()
        {
            StaticBar = transform.SearchForNamedChild<Image>("StaticBar");
        }

        public void SkipAnimation(float fillAmount)
        {
            _animation++;
            StaticBar.fillAmount = Mathf.Clamp01(fillAmount);
        }

        /// <summary>
        /// Runs the fill evenly from start to end over duration seconds; runs in the caller's coroutine.
        /// </summary>
        public IEnumerator AnimateProgressBarOverTime(float start, float end, float duration)
        {
            int animation = ++_animation;
            float time = 0f;
            while (time < duration)
            {
                if (animation != _animation)
                {
                    yield break;
                }
                StaticBar.fillAmount = Mathf.Clamp01(Mathf.Lerp(start, end, time / duration));
                time += Time.deltaTime;
                yield return null;
            }

            if (animation == _animation)
            {
                StaticBar.fillAmount = Mathf.Clamp01(end);
            }
        }
    }
}
