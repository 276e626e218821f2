/*
 * Shows loading progress as a fill image plus a "current / total" counter. Both start hidden: the
 * image appears on the first SetFillPercent call, and the text appears only through EnableText.
 */
using Runaway.Extensions;

using UnityEngine;
using UnityEngine.UI;

namespace CatCafe.UI
{
    public class LoadingBar : MonoBehaviour
    {
        private Image _loadingBarImage;
        private Text _loadingText;

        void Awake() {
            _loadingBarImage = transform.SearchForNamedChild<Image>("FillBar");
            _loadingText = transform.SearchForNamedChild<Text>("FileStatus");
        }

        void Start() {
            // Placeholder counter so the text is not stale if it is shown before SetText is
            // called.
            _loadingText.text = string.Format("0 / 0");
            _loadingBarImage.gameObject.SetActive(false);
            _loadingText.gameObject.SetActive(false);
        }

        public void EnableText(bool active) {
            _loadingText.gameObject.SetActive(active);
        }

        public void SetText(int currentIndex, int maxFileNumber) {
            _loadingText.text = string.Format("{0} / {1}", currentIndex, maxFileNumber);
        }

        public void SetFillPercent(float percent) {
            _loadingBarImage.gameObject.SetActive(true);
            // Image.fillAmount is clamped to 0–1, so callers pass a fraction, e.g. 0.4 for 40%.
            _loadingBarImage.fillAmount = percent;
        }

    }
}
