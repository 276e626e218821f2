/*
 * Thought bubble for a VIP customer that shows a row of trait icons, or an attention icon in their
 * place. The nested factory creates the bubble, stores the owning behaviour, passes in the
 * managers and sets fixed movement parameters. Awake finds the child renderers by name, Start
 * fills every trait icon with the help sprite and hides the attention icon, and SetupTraits then
 * swaps in the desired traits. While following a Spine bone, each frame moves the bubble toward it
 * and keeps all icons drawn just above the bubble.
 */
using System.Collections;
using System.Linq;
using CatCafe.Enums;
using CatCafe.Managers;
using Runaway.Extensions;
using UnityEngine;
using Zenject;
using Spine.Unity;

namespace CatCafe.Behaviours
{
    /// <summary>
    /// VIP thought bubble.
    /// </summary>
    public class VIPThoughtBubble : ThoughtBubbleBase
    {
        /// <summary>
        /// The trait icons.
        /// </summary>
        SpriteRenderer[] _traitIcons;
        /// <summary>
        /// The attention icon.
        /// </summary>
        SpriteRenderer _attentionIcon;

        /// <summary>
        /// Awake this instance.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            // The bubble renderer must be found first, because the VIPView and AttentionIcon
            // searches below run under its transform.
            _renderer  = transform.SearchForNamedChild<SpriteRenderer>("ThoughtBubbleRenderer");

            var vipView = _renderer.transform.SearchForNamedChild("VIPView");
            // Every SpriteRenderer under VIPView counts as a trait icon, so the number of children
            // sets how many traits can be shown.
            _traitIcons = vipView.GetComponentsInChildren<SpriteRenderer>();

            _attentionIcon = _renderer.transform.SearchForNamedChild<SpriteRenderer>("AttentionIcon");
        }

        /// <summary>
        /// Start this instance.
        /// </summary>
        protected override void Start ()
        {
            base.Start();

            foreach (var i in _traitIcons)
            {
                // Placeholder for every slot; a SetupTraits call made before Start has run is
                // overwritten here.
                i.sprite = _resourceManager.GetSpriteFromEnum(IconSpriteType.IconHelp);
            }

            _attentionIcon.enabled = false;
        }

        public override void SetupTraits(CatTrait[] desiredTraits)
        {
            for (int i = 0; i < _traitIcons.Length; i++ )
            {
                // Slots past the trait count fall back to the help sprite, and traits past the
                // slot count are dropped; with 4 icons and 2 traits, icons 0 and 1 get trait
                // sprites and icons 2 and 3 get the help sprite.
                if(i < desiredTraits.Length)
                    _resourceManager.GetSpriteFromCatTraitIntoImage(desiredTraits[i], _traitIcons[i]);
                else
                    _traitIcons[i].sprite = _resourceManager.GetSpriteFromEnum(IconSpriteType.IconHelp);
            }
        }

        /// <summary>
        /// Follows a bone in the customer.
        /// </summary>
        protected override IEnumerator FollowTarget(string bone)
        {
            // The bone is looked up once by name, before the loop, and its live position is read
            // on each frame.
            var targetBone = TargetAnimator.SkeletonAnimation.Skeleton.Bones.Where(i => i.Data.Name == bone)
                .FirstOrDefault();

            while (_targetTransform != null)
            {
                // The bone's WorldX and WorldY are relative to the skeleton, so they are converted
                // through the target transform into world space before BoneOffset is added.
                var targetPoint = (Vector2) _targetTransform.TransformPoint(new Vector2(targetBone.WorldX, targetBone.WorldY)) + BoneOffset;
                
                Vector2 delta = GetTargetDelta(targetPoint);

                _velocity += delta;

                // The velocity is scaled on each frame after the delta is added, so it dies away
                // unless the target keeps pulling; if the combined factor is 0.1, a delta of (1,0)
                // from rest moves the bubble 0.1 units.
                _velocity *= _damping * _speed * Time.deltaTime;
                transform.position += (Vector3) _velocity;

                // Order follows the target's height on screen, so a target at y = 1.5 gives -1500
                // and lower targets draw in front.
                _renderer.sortingOrder = -(int) (_targetTransform.transform.position.y * 1000);
                _trail1.sortingOrder = _renderer.sortingOrder;
                _trail2.sortingOrder = _renderer.sortingOrder;
                for (int i = 0; i < _traitIcons.Length; i ++)
                {
                    // Plus one keeps the icons drawn over the bubble and its trails.
                    _traitIcons[i].sortingOrder = _renderer.sortingOrder + 1;
                }
                _attentionIcon.sortingOrder = _renderer.sortingOrder + 1;

                // Waits one frame; the loop ends once the target transform is gone.
                yield return 0;
            }
        }
        /// <summary>
        /// Sets the focus.
        /// </summary>
        /// <param name="focus">If set to <c>true</c> focus.</param>
        public override float SetFocus(bool focus)
        {
            // Only the trait icons follow the base alpha here; the attention icon keeps its own
            // colour.
            var focusAlphaTarget = base.SetFocus(focus);

            for (int i = 0; i < _traitIcons.Length; i++)
            {
                var traitIconColor = _traitIcons[i].color;
                traitIconColor.a = focusAlphaTarget;
                _traitIcons[i].color = traitIconColor;
            }

            return focusAlphaTarget;
        }
        /// <summary>
        /// Setalert.
        /// </summary>
        /// <param name="alert">If set to <c>true</c> alert.</param>
        public override void SetAlert(bool alert)
        {
            foreach (var trait in _traitIcons)
            {
                // Alert swaps the views, hiding all trait icons and showing only the attention
                // icon, and false restores them.
                trait.enabled = !alert;
            }
            _attentionIcon.enabled = alert;
        }

        #region Factory

        /// <summary>
        /// The Factory.
        /// </summary>
        public class Factory : Factory<VIPThoughtBubble>
        {
            /// <summary>
            /// ResourceManager.
            /// </summary>
            ResourceManager _resourceManager;
            /// <summary>
            /// FurnitureManager.
            /// </summary>
            FurnitureManager _furnitureManager;
            /// <summary>
            /// SnapshotModeManager.
            /// </summary>
            SnapshotModeManager _snapshotModeManager;
            /// <summary>
            /// HintsManager.
            /// </summary>
            HintsManager _hintsManager;

            /// <summary>
            /// The initialiser.
            /// </summary>
            [Inject]
            public void Initialise(ResourceManager resourceManager, FurnitureManager furnitureManager, SnapshotModeManager snapshotModeManager,
                HintsManager hintsManager)
            {
                _resourceManager = resourceManager;
                _furnitureManager = furnitureManager;
                _snapshotModeManager = snapshotModeManager;
                _hintsManager = hintsManager;
            }

            /// <summary>
            /// Create the specified behaviour.
            /// </summary>
            /// <param name="behaviour">Behaviour.</param>
            public VIPThoughtBubble Create(BehaviourBase behaviour)
            {
                VIPThoughtBubble vipThoughtBubbleInstance = base.Create();
                vipThoughtBubbleInstance._behaviour = behaviour;
                vipThoughtBubbleInstance.Initialize(_resourceManager, _furnitureManager, _snapshotModeManager, _hintsManager);
                // Every VIP bubble gets these same fixed movement values.
                vipThoughtBubbleInstance.SetThoughtBubbleMovementParameters(0.1f, 0.6f, 2, 1f);
                return vipThoughtBubbleInstance;
            }
        }
        #endregion
    }
}
