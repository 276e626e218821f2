/*
 * Displays a pink base-hearts icon, an orange bonus-hearts icon and an interaction-time text as a
 * BehaviourWidget, replacing the default show/hide with a DOTween scale-in. Awake finds the child
 * objects by name, caches their starting scales and positions, matches the text sorting layers to
 * the heart sprites, and starts hidden. Every display change then switches the three children on
 * or off and replays the vertical grow animation, while the root GameObject itself stays active.
 * AlignHearts moves the pink heart depending on whether the orange one is shown.
 */
using DG.Tweening;
using Runaway.Extensions;
using UnityEngine;

namespace CatCafe.Animators
{
    /// <summary>
    ///     Renders the base and bonus reward hearts along with the interaction time.
    /// </summary>
    public class RewardHeartsRenderer : BehaviourWidget
    {
        // Public Variables
        public TextMesh BaseHeartsText;
        public TextMesh BonusHeartsText;
        public TextMesh InteractionTimeText;
        public SpriteRenderer PinkHeart;
        public SpriteRenderer OrangeHeart;

        // Private Variables
        private Vector3 _defaultPinkHeartScale;
        private Vector3 _defaultOrangeHeartScale;
        private Vector3 _defaultInteractionTimeTextScale;

        /// <summary>
        /// Restored by AlignHearts when both hearts are visible.
        /// </summary>
        private Vector3 _defaultPinkHeartLocalPosition;
        private Vector3 _defaultOrangeHeartLocalPosition;

        #region Setup + Teardown

        /// <summary>
        /// PinkHeart and OrangeHeart must be found before the two quantity texts, because those
        /// texts are searched for under the hearts.
        /// </summary>
        private void Awake()
        {
            // Get the Refs
            PinkHeart = transform.SearchForNamedChild<SpriteRenderer>("PinkHeart");
            OrangeHeart = transform.SearchForNamedChild<SpriteRenderer>("OrangeHeart");
            BaseHeartsText = PinkHeart.transform.SearchForNamedChild<TextMesh>("BaseHeartQuantity");
            BonusHeartsText = OrangeHeart.transform.SearchForNamedChild<TextMesh>("BonusHeartQuantity");
            InteractionTimeText = transform.SearchForNamedChild<TextMesh>("InteractionTimeText");

            // Setup the Cached Variables
            _defaultPinkHeartScale = PinkHeart.transform.localScale;
            _defaultOrangeHeartScale = OrangeHeart.transform.localScale;
            _defaultInteractionTimeTextScale = InteractionTimeText.transform.localScale;

            _defaultPinkHeartLocalPosition = PinkHeart.transform.localPosition;
            _defaultOrangeHeartLocalPosition = OrangeHeart.transform.localPosition;

            // Setup the Text Renderer Sorting Layer
            BaseHeartsText.GetComponent<MeshRenderer>().sortingLayerName = PinkHeart.sortingLayerName;
            BonusHeartsText.GetComponent<MeshRenderer>().sortingLayerName = OrangeHeart.sortingLayerName;

            // We start hidden
            SetWidgetActive(false);
        }

        #endregion /Setup + Teardown

        #region Behaviour Widget Functions

        /// <summary>
        /// The base method is not called, so the root object is never deactivated. If the object is
        /// inactive in the hierarchy, the call changes nothing.
        /// </summary>
        protected override void SetDisplayWidget(bool active)
        {
            // Only do the heart animation if our parent is active
            if (gameObject.activeInHierarchy)
                doHeartAppearEffect(active);
        }

        #endregion /Behaviour Widget Functions

        #region Renderer Functions

        private void doHeartAppearEffect(bool transitionIn)
        {
            // Activate the GameObjects
            PinkHeart.gameObject.SetActive(transitionIn);
            OrangeHeart.gameObject.SetActive(transitionIn);
            InteractionTimeText.gameObject.SetActive(transitionIn);

            // Reset before doing appears
            if (!transitionIn)
            {
                PinkHeart.transform.localScale = _defaultPinkHeartScale;
                OrangeHeart.transform.localScale = _defaultOrangeHeartScale;
                InteractionTimeText.transform.localScale = _defaultInteractionTimeTextScale;
            }

            // Set to 0 to allow for animating
            PinkHeart.transform.localScale = new Vector3(_defaultPinkHeartScale.x, 0f, _defaultPinkHeartScale.z);
            OrangeHeart.transform.localScale = new Vector3(_defaultOrangeHeartScale.x, 0f, _defaultOrangeHeartScale.z);
            InteractionTimeText.transform.localScale =
                new Vector3(_defaultInteractionTimeTextScale.x, 0f, _defaultInteractionTimeTextScale.z);

            // Timing: the pink heart grows from 0 to 0.5 s, and the orange heart and the text grow
            // from 0.2 to 0.7 s. Ease.OutBack overshoots slightly before settling on the cached Y
            // scale.
            Sequence heartSeq = DOTween.Sequence();
            heartSeq.Append(PinkHeart.transform.DOScaleY(_defaultPinkHeartScale.y, 0.5f).SetEase(Ease.OutBack));
            heartSeq.Insert(0.2f,
                OrangeHeart.transform.DOScaleY(_defaultOrangeHeartScale.y, 0.5f).SetEase(Ease.OutBack));
            heartSeq.Insert(0.2f,
                InteractionTimeText.transform.DOScaleY(_defaultInteractionTimeTextScale.y, 0.5f)
                    .SetEase(Ease.OutBack));
        }

        public void AlignHearts()
        {
            // Clean up
            if (OrangeHeart.gameObject.activeSelf)
            {
                PinkHeart.transform.localPosition = _defaultPinkHeartLocalPosition;
                OrangeHeart.transform.localPosition = _defaultOrangeHeartLocalPosition;
            }
            else
            {
                Vector3 pos = PinkHeart.transform.localPosition;
                pos.x = 0f;
                PinkHeart.transform.localPosition = pos;
            }
        }

        #endregion /Renderer Functions
    }
}
