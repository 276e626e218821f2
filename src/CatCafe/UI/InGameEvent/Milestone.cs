/*
 * One tier of the event progress bar: a bar sliver with fill and backing, beside a reward picture
 * with front, backing and highlight images. The progress bar calls Setup, then Initialize, then
 * the first or last styling and one of the fill or mark methods. The DOTween calls use zero
 * duration, so fades and tints apply at once. Clicks reach the owner through OnMilestoneClicked.
 */
using CatCafe.Managers;
using CatCafe.UI.UIButton;
using DG.Tweening;
using Runaway.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace CatCafe.UI.InGameEvent
{
    public class Milestone : MonoBehaviour
    {
        RectTransform _sliver;
        Image _barFill;
	    Image _barBacking;

	    RectTransform _rewardImageRoot;
        Image _rewardImageFront;
	    RectTransform _rewardImageBackTransform;
	    Image _rewardImageBack;
	    RectTransform _highlightedImageTransform;
	    Image _highlightedImage;

        public string RewardString;
	    public int RewardIndex;

        public delegate void MilestoneClickedHandler(Milestone milestone);
        public MilestoneClickedHandler OnMilestoneClicked;

	    public Sprite FirstSliverSpriteFront, FirstSliverSpriteBack, LastRewardSprite;

        void Awake()
        {
            GetReferences();
            // The empty handler keeps the delegate non-null, so ImageClicked can invoke it when
            // nothing else has subscribed.
            OnMilestoneClicked += HandleMilestoneClickedEmpty;
        }

        private void HandleMilestoneClickedEmpty(Milestone milestone)
        {

        }

        public void Fill()
        {
		    _barFill.fillAmount = 1;
		    _rewardImageFront.DOFade(1, 0);
		    _highlightedImage.gameObject.SetActive(true);
        }

        public void GetReferences()
        {
            _sliver = transform.SearchForNamedChild<RectTransform>("Sliver");
            _barFill = _sliver.SearchForNamedChild<Image>("Fill");
		    _barBacking = _sliver.SearchForNamedChild<Image>("Backing");

            _rewardImageRoot = transform.SearchForNamedChild<RectTransform>("RewardImage");
            _rewardImageFront = _rewardImageRoot.SearchForNamedChild<Image>("ImageFront");
            _rewardImageBack = _rewardImageRoot.SearchForNamedChild<Image>("ImageBacking");
            _rewardImageBackTransform = _rewardImageBack.GetComponent<RectTransform>();
            _highlightedImage = _rewardImageRoot.SearchForNamedChild<Image>("Highlight");
		    _highlightedImageTransform = _highlightedImage.GetComponent<RectTransform>();
        }

        public void Initialize(InputBlockerManager inputBlockerManager, AudioManager audioManager)
        {
            _rewardImageBack.GetComponent<CustomButton>().Initialise(inputBlockerManager, audioManager);
        }

        /// <summary>
        /// Values of 1 or more go through Fill, so the highlight shows only on full bars. A value
        /// of 0.4 sets fillAmount 0.4 and hides the highlight.
        /// </summary>
        public void SetFillAmount(float fillAmount)
        {
            if (fillAmount >= 1)
            {
	            Fill();
	            return;
            }
            _barFill.fillAmount = fillAmount;
            _highlightedImage.gameObject.SetActive(false);
        }

        public void SetRewardImage(Sprite image)
        {
            _rewardImageFront.sprite = image;
        }
        
        public void ImageClicked() => OnMilestoneClicked.Invoke(this);

        public void Setup(string reward, int index, Color barColour)
        {
            // References are fetched here because a clone of the hidden template has not run Awake
            // yet; activating it two lines below runs Awake.
            GetReferences();
            GetComponent<LayoutElement>().enabled = _rewardImageFront.enabled = _rewardImageBack.enabled = true;
            gameObject.SetActive(true);
            
            _barFill.color = barColour;
            _highlightedImage.color = barColour;
            RewardString = reward;
            RewardIndex = index;
        }

        public void SetAsFirstMilestone()
	    {
		    _barFill.sprite = FirstSliverSpriteFront;
		    _barBacking.sprite = FirstSliverSpriteBack;
		    // The first sliver is raised to y 18.5 and fixed at 57 by 80 with its aspect kept, to
		    // suit its own sprites.
		    _sliver.anchoredPosition = new Vector2(_sliver.anchoredPosition.x, 18.5f);
		    _barBacking.preserveAspect = _barFill.preserveAspect = true;
		    _barFill.rectTransform.sizeDelta = new Vector2(57, 80);
	    }

        public void SetAsLastMilestone()
        {
            _rewardImageBack.sprite = LastRewardSprite;
            // Enlarges the reward picture to 100 by 100 and lowers it 15 units. The backing and
            // highlight extend 10 units past it on every side, 120 by 120 in all.
            _rewardImageRoot.sizeDelta = new Vector2(100, 100);
            _rewardImageRoot.anchoredPosition = new Vector2(0, -15);
            var sizeOffset = new Vector2(10, 10);
			var sizeOffsetMin = new Vector2(-10, -10);
			_rewardImageBackTransform.offsetMax = sizeOffset;
			_rewardImageBackTransform.offsetMin = sizeOffsetMin;
			_highlightedImageTransform.offsetMax = sizeOffset;
			_highlightedImageTransform.offsetMin = sizeOffsetMin;
        }

        public void MarkClaimed()
        {
            _rewardImageFront.DOFade(.3f, 0);
        }

        public void MarkClaimable()
        {
            // The tint uses the full colour from the colour reference, including its alpha.
            _rewardImageFront.DOColor(ColourReference.GetColour(ColourEnum.YellowAccentColour), 0);
        }

        public void MarkUnclaimable()
        {
            // Restores only full opacity; any colour tint set earlier stays.
            _rewardImageFront.DOFade(1f, 0);
        }
    }
}
