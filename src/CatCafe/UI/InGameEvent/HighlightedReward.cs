/*
 * Shows one featured event reward as a sprite with an overlay that marks it as earned. The nested
 * factory creates an instance and parents it under a given transform. The injected Initialize
 * looks up the named child image and overlay and starts with the overlay hidden, so SetRewardImage
 * and SetRewardEarned need those lookups to have run first.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Runaway.Extensions;

namespace CatCafe.UI.InGameEvent
{
    public class HighlightedReward : MonoBehaviour
    {
        public class Factory : Zenject.Factory<HighlightedReward>
        {
            public HighlightedReward Create(Transform parentTransform)
            {
                HighlightedReward highlightedReward = base.Create();
                // Passing false keeps the prefab's local position, rotation and scale under the
                // new parent.
                highlightedReward.transform.SetParent(parentTransform, false);
                return highlightedReward;
            }
        }

        #region VARIABLES
        #region LOCAL REFERENCES
        private Image RewardImage;
        private Transform _overlay;
        #endregion
        #endregion

        #region UNITY
        [Inject]
        public void Initialize()
        {
            GetReferences();

            SetRewardEarned(false);

        }

        public void GetReferences()
        {
            RewardImage = transform.SearchForNamedChild<Image>("RewardImage");
            _overlay = transform.SearchForNamedChild("Overlay");
        }

        #endregion
        #region LOGIC
        public void SetRewardImage(Sprite newSprite)
        {
            RewardImage.sprite = newSprite;
        }

        public void SetRewardEarned(bool rewardEarned)
        {
            _overlay.gameObject.SetActive(rewardEarned);
        }
        #endregion
    }
}
