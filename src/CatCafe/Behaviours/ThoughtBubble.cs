/*
 * Moves a thought bubble after a target transform, or after a named Spine bone on the target's
 * skeleton, and shows an attention icon and a trait-match icon on it. Factory.Create builds each
 * bubble, passes it the injected managers and the owning behaviour, and sets fixed movement
 * values. Awake caches the icon renderers and the trait icon's default look, and Start picks the
 * bubble sprite. The follow coroutines then run once per frame until the target is gone. The
 * setters change the attention icon's sprite, tint and visibility, while a separate coroutine
 * stretches the trait-match icon in or hides it.
 */
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Libraries;
using CatCafe.Managers;
using DG.Tweening;
using Runaway.Extensions;
using Spine;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace CatCafe.Behaviours
{
    public class ThoughtBubble : ThoughtBubbleBase
    {
        /// <summary>
        /// Child of DefaultView used for both alert and trait sprites; its alpha follows SetFocus
        /// and its sorting order stays one above the bubble.
        /// </summary>
        private SpriteRenderer _attentionIcon;
        private SpriteRenderer _traitMatchIcon;
        public Sprite Image { private get; set; }

        public ThoughtBubble()
        {
        }

        protected override void Awake()
        {
            base.Awake();

            // These lookups need the hierarchy renderer, then DefaultView, then AttentionIcon and
            // TraitMatchIcon; base.Awake runs first because the lookups go through _renderer.
            Transform defaultView = _renderer.transform.SearchForNamedChild("DefaultView", false);
            _attentionIcon = defaultView.SearchForNamedChild<SpriteRenderer>("AttentionIcon", false);
            _traitMatchIcon = defaultView.SearchForNamedChild<SpriteRenderer>("TraitMatchIcon", false);

            // The scale and colour set on the icon are cached so TransitionTraitMatchIcon can
            // start from them and restore them after squashing or fading it.
            _defaultTraitMatchScale = _traitMatchIcon.transform.localScale;
            _defaultTraitMatchColor = _traitMatchIcon.color;
        }

        protected override void Start()
        {
            base.Start();
            _renderer.sprite = _resourceManager.GetSpriteFromEnum(_chosenImage);

            // Only bubble images other than ThoughtBubble1 move the two trails to their offsets;
            // ThoughtBubble1 keeps their existing local positions.
            if (_chosenImage != IconSpriteType.ThoughtBubble1)
            {
                _trail1.transform.localPosition = _trail1Offset;
                _trail2.transform.localPosition = _trail2Offset;
            }
        }

        protected override IEnumerator FollowTarget()
        {
            // The loop ends once the target is null, which for a Unity object also covers a
            // destroyed one.
            while (_targetTransform != null)
            {
                Vector2 targetPoint = (Vector2)_targetTransform.position + BubbleOffset;

                // A frame longer than 1/15 s (about 0.067 s, below 15 fps) snaps to the target and
                // clears velocity instead of easing over a large gap. Sorting is only refreshed on
                // the smooth branch, so a snap frame keeps the previous order.
                if (Time.deltaTime > 1.0 / 15)
                {
                    transform.position = targetPoint;
                    _velocity = Vector2.zero;
                }
                else
                {
                    Vector2 delta = GetTargetDelta(targetPoint);
                    _velocity += delta;

                    _velocity *= _damping * _speed * Time.deltaTime;
                    transform.position += (Vector3)_velocity;
                    // Draw order follows the target's height: a target at y = 2.345 gives -2345
                    // and one at y = -1.5 gives 1500, so lower targets draw in front. The trails
                    // share that order and the attention icon sits one above it.
                    _renderer.sortingOrder = -(int)(_targetTransform.transform.position.y * 1000);
                    _trail1.sortingOrder = _renderer.sortingOrder;
                    _trail2.sortingOrder = _renderer.sortingOrder;
                    _attentionIcon.sortingOrder = _renderer.sortingOrder + 1;
                }

                yield return 0;
            }
        }

        protected override IEnumerator FollowTarget(string bone)
        {
            // The bone is found by name once, and its position is then read every frame.
            Spine.Bone targetBone = TargetAnimator.SkeletonAnimation.Skeleton.Bones.Where(i => i.Data.Name == bone).FirstOrDefault();

            while (_targetTransform != null)
            {
                // The bone's WorldX/WorldY are treated as local to the target transform and
                // converted to world space before BoneOffset is added.
                Vector2 targetPoint = (Vector2)_targetTransform.TransformPoint(new Vector2(targetBone.WorldX, targetBone.WorldY)) + BoneOffset;

                if (Time.deltaTime > 1.0 / 15)
                {
                    transform.position = targetPoint;
                    _velocity = Vector2.zero;
                }
                else
                {
                    Vector2 delta = GetTargetDelta(targetPoint);
                    _velocity += delta;

                    _velocity *= _damping * _speed * Time.deltaTime;
                    transform.position += (Vector3)_velocity;
                    _renderer.sortingOrder = -(int)(_targetTransform.transform.position.y * 1000);
                    _trail1.sortingOrder = _renderer.sortingOrder;
                    _trail2.sortingOrder = _renderer.sortingOrder;
                    _attentionIcon.sortingOrder = _renderer.sortingOrder + 1;
                }

                yield return 0;
            }
        }

        public override float SetFocus(bool focus)
        {
            // The base decides the alpha for the focus state, and the attention icon copies only
            // that alpha, so a tint from SetAttentionIconTint is kept.
            float newAlpha = base.SetFocus(focus);

            Color attentionIconColor = _attentionIcon.color;
            attentionIconColor.a = newAlpha;
            _attentionIcon.color = attentionIconColor;

            return newAlpha;
        }

        public void SetIconActive(bool active)
        {
            _attentionIcon.gameObject.SetActive(active);
        }

        public void SetAttentionIcon(Sprite sprite)
        {
            // The tint is reset to white before the icon is shown, so a brown tint from an earlier
            // SetTraitIcon does not carry over to an alert sprite.
            SetAttentionIconTint(Color.white);
            SetIconActive(true);
            _attentionIcon.sprite = sprite;
        }

        public override void SetAlert(bool alert)
        {
            // Only true has an effect; false leaves the current icon as it is, and hiding goes
            // through SetIconActive(false).
            if (alert)
            {
                SetAttentionIcon(_resourceManager.GetSpriteFromEnum(IconSpriteType.Attention));
            }
        }

        public void SetTraitIcon(Sprite sprite)
        {
            // Order matters here: SetAttentionIcon resets the tint to white, so the brown text
            // colour has to be applied after it.
            SetAttentionIcon(sprite);
            SetAttentionIconTint(ColourReference.GetColour(ColourEnum.BrownColourText));
        }

        public void SetAttentionIconTint(Color color)
        {
            _attentionIcon.color = color;
        }

        public override void SetupTraits(CatTrait[] traits)
        {
            // Only the first trait is shown, so the array needs at least one entry; the icon
            // changes whenever the callback delivers the loaded sprite.
            _resourceManager.GetSpriteFromCatTraitAsync(traits[0], (sprite) => 
            {
                SetTraitIcon(sprite);
            });
        }
   
        public override void SetDisplayTraitMatchIcon(bool display)
        {
            // The running transition is stopped first so two coroutines never write the icon's
            // scale and colour at once. Toggling on and then off quickly ends in the instant hide.
            if (_traitMatchIconRoutine != null)
            {
                StopCoroutine(_traitMatchIconRoutine);
            }
            _traitMatchIconRoutine = StartCoroutine(TransitionTraitMatchIcon(display));
        }

        protected override IEnumerator TransitionTraitMatchIcon(bool transitionIn)
        {
            if (transitionIn)
            {
                _traitMatchIcon.enabled = transitionIn;
                Vector3 iconScale = _defaultTraitMatchScale;
                Color iconColor = _defaultTraitMatchColor;
                Color clearColor = iconColor;
                clearColor.a = 0f;
                _traitMatchIcon.transform.localScale = new Vector3(iconScale.x, 0, iconScale.z);
                _traitMatchIcon.color = iconColor;  

                float elapsedTime = 0f;
                float stretchTargetTime = 2f;
                float fadeTargetTime = 0.2f;
                // timeMultiplier 2 makes elapsedTime run at twice real time, so the stretch loop
                // ends after about 1 s (elapsed 2). The fade reaches full colour after about 0.1 s
                // (elapsed 0.2), and Color.Lerp clamps ratios above 1.
                float timeMultiplier = 2f;
                
                while(elapsedTime < stretchTargetTime)
                {
                    elapsedTime += Time.deltaTime * timeMultiplier;
                    // Height comes from MathExtensions.Spring between 0 and the cached height at
                    // the current elapsed time. No final scale is written after the loop, so the
                    // icon keeps the last value Spring returned.
                    float newY = MathExtensions.Spring(0, iconScale.y, elapsedTime);
                    _traitMatchIcon.color = Color.Lerp(clearColor, iconColor, elapsedTime / fadeTargetTime);
                    _traitMatchIcon.transform.localScale = new Vector3(iconScale.x, newY, iconScale.z);
                    yield return 0;
                }
            }
            else
            {
                // Hiding is instant: scale and colour return to the cached defaults before the
                // renderer is disabled, ready for the next transition in.
                _traitMatchIcon.transform.localScale = _defaultTraitMatchScale;
                _traitMatchIcon.color = _defaultTraitMatchColor;
                _traitMatchIcon.enabled = transitionIn;
            }
        }

        public override void OnTapStart(PointerEventData data)
        {
            // Taps are handed on to the behaviour that Factory.Create attached.
            _behaviour.OnTapStart(data);
        }

        public class Factory : Factory<ThoughtBubble>
        {
            private ResourceManager _resourceManager;
            private FurnitureManager _furnitureManager;
            private SnapshotModeManager _snapshotModeManager;
            private HintsManager _hintsManager;

            public Factory()
            {

            }

            /// <summary>
            /// Zenject calls this with the container's managers; Create depends on this injection
            /// having run first.
            /// </summary>
            [Inject]
            public void Initialise(ResourceManager resourceManager, FurnitureManager furnitureManager, SnapshotModeManager snapshotModeManager, HintsManager hintsManager)
            {
                _resourceManager = resourceManager;
                _furnitureManager = furnitureManager;
                _snapshotModeManager = snapshotModeManager;
                _hintsManager = hintsManager;
            }

            public ThoughtBubble Create(BehaviourBase behaviour)
            {
                // The bubble comes from the base Zenject factory. It then receives the injected
                // managers, the owning behaviour and fixed movement values, in that order, before
                // it is returned.
                ThoughtBubble tb = Create();
                tb.Initialize(_resourceManager, _furnitureManager, _snapshotModeManager, _hintsManager);
                tb._behaviour = behaviour;
                tb.SetThoughtBubbleMovementParameters(0.1f, 0.6f, 2f, 1f);
                return tb;
            }    
        }
    }
}
