/*
 * Drives a floating thought-bubble sprite that can follow a target, glide to a point, bob in
 * place, and dim or brighten its body and two trail sprites. Initialize receives the managers by
 * injection and subscribes to furniture and snapshot mode events. OnDestroy removes those
 * subscriptions. While either mode is active the bubble stays hidden, and when the mode ends it
 * returns to the state recorded in WantsToShow. Awake picks one of three bubble images at random
 * and loads the trail offsets for that image. Several virtual no-op methods are hooks for
 * subclasses.
 */
namespace CatCafe.Behaviours {
    using CatCafe.Animators;
    using CatCafe.Enums;
    using CatCafe.Interfaces;
    using CatCafe.Managers;
    using Runaway.Extensions;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using Zenject;

    public partial class ThoughtBubbleBase : InteractableBehaviour, ITargetFollower {
        
        /// <summary>
        /// Added to the point in both MoveToPoint and JumpToPoint, so the bubble sits offset from
        /// whatever it tracks.
        /// </summary>
        public Vector2 BubbleOffset;
        public Vector2 BoneOffset;

        public float BobLimit;
        public float BobSmoothTime;
        public float MoveToPointSmoothTime;
        public float MaxSpeed;

        /// <summary>
        /// Records whether the bubble should be visible once furniture and snapshot modes are off,
        /// independent of whether it is shown right now.
        /// </summary>
        public bool WantsToShow;

        protected Vector2 _velocity;
        protected Vector2 _lastPosition;
        protected float _speed = 10f;
        protected float _damping = 0.5f;

        public Transform TargetTransform {
            get;
            set;
        }

        public AnimatorBase TargetAnimator {
            get;
            set;
        }

        /// <summary>
        /// SetTarget and SetTargetBone write this property, not TargetTransform.
        /// </summary>
        public Transform _targetTransform {
            get;
            set;
        }

        protected SpriteRenderer _renderer;

        protected BehaviourBase _behaviour;
        
        protected Coroutine _bobRoutine;
        protected Coroutine _moveRoutine;
        protected Coroutine _traitMatchIconRoutine;

        protected Collider2D _collider;
        protected Vector3 _defaultTraitMatchScale;
        protected Color _defaultTraitMatchColor;

        protected SpriteRenderer _trail1;
        protected SpriteRenderer _trail2;

        protected Vector2 _trail1Offset;
        protected Vector2 _trail2Offset;

        protected IconSpriteType[] _possibleImages = new IconSpriteType[] { IconSpriteType.ThoughtBubble1, IconSpriteType.ThoughtBubble2, IconSpriteType.ThoughtBubble3 };
        /// <summary>
        /// Only ThoughtBubble2 and ThoughtBubble3 have entries: index 0 is for Trail1 and index 1
        /// for Trail2. ThoughtBubble1 has no entry, so its offsets keep the zero default.
        /// </summary>
        protected Dictionary<IconSpriteType, Vector2[]> TrailOffsetsForBaseSprites = new Dictionary<IconSpriteType, Vector2[]> {
            { IconSpriteType.ThoughtBubble2, new Vector2[] { new Vector2(-0.174f, -0.881f), new Vector2(0.016f, -0.698f) } },
            { IconSpriteType.ThoughtBubble3, new Vector2[] { new Vector2(-0.224f, -0.881f), new Vector2(-0.042f, -0.698f) } }
        };

        protected IconSpriteType _chosenImage;


        protected FurnitureManager _furnitureManager;
        protected SnapshotModeManager _snapshotModeManager;
        protected ResourceManager _resourceManager;
        protected HintsManager _hintsManager;

        public void SetThoughtBubbleMovementParameters(float bobLimit, float bobSmoothTime, float moveToPointSmoothTime, float maxSpeed) {
            BobLimit = bobLimit;
            BobSmoothTime = bobSmoothTime;
            MoveToPointSmoothTime = moveToPointSmoothTime;
            MaxSpeed = maxSpeed;
        }

        /// <summary>
        /// Each event subscribed here is removed again in OnDestroy, and these managers must still
        /// be set when that happens.
        /// </summary>
        [Inject]
        protected virtual void Initialize(ResourceManager resourceManager, FurnitureManager furnitureManager, SnapshotModeManager snapshotModeManager, HintsManager hintsManager) {
            _resourceManager = resourceManager;
            _furnitureManager = furnitureManager;
            _snapshotModeManager = snapshotModeManager;
            _hintsManager = hintsManager;

            _furnitureManager.OnFurnitureModeSet += HandleFurnitureModeSet;
            _snapshotModeManager.OnSnapshotModeEntered += HandleSnapshotModeEntered;
            _snapshotModeManager.OnSnapshotModeExited += HandleSnapshotModeExited;
        }

        protected virtual void Awake() {
            // The integer overload of Random.Range excludes its maximum, so the index is 0, 1 or
            // 2.
            _chosenImage = _possibleImages[UnityEngine.Random.Range(0, _possibleImages.Length)];

            _collider = GetComponent<Collider2D>();

            // SetFocus and SetThoughtBubbleActive later use the renderer and trails found here.
            _renderer = transform.SearchForNamedChild<SpriteRenderer>("ThoughtBubbleRenderer");

            var trailsRoot = _renderer.transform.SearchForNamedChild("Trails");
            
            _trail1 = trailsRoot.SearchForNamedChild<SpriteRenderer>("Trail1");
            _trail2 = trailsRoot.SearchForNamedChild<SpriteRenderer>("Trail2");

            if(_chosenImage != IconSpriteType.ThoughtBubble1) {
                _trail1Offset = TrailOffsetsForBaseSprites[_chosenImage][0];
                _trail2Offset = TrailOffsetsForBaseSprites[_chosenImage][1];
            }
        }

        protected override void Start() {
            base.Start();
        }

        private IEnumerator BobRoutine() {
            // The limits are fixed from the position when the routine starts, so the bubble
            // oscillates around that spot even if it is moved later.
            var upperLim = (Vector2)transform.position + new Vector2(0f, BobLimit);
            var lowerLim = (Vector2)transform.position + new Vector2(0f, -BobLimit);
            var yVelocity = Vector2.zero;
            var bobSpeed = 0.5f;
            var rising = true;

            while(true) {
                var targetPoint = rising ? upperLim : lowerLim;
                
                // SmoothDamp is capped at 0.5 units per second, and the Vector2 result sets z to
                // 0. The direction flips once the bubble is within 0.01 of the current limit.
                transform.position = Vector2.SmoothDamp(transform.position, targetPoint, ref yVelocity, BobSmoothTime, bobSpeed, Time.deltaTime);
                
                if((targetPoint - (Vector2)transform.position).magnitude <= 0.01f) {
                    rising = !rising;
                }

                yield return null;
            }
        }

        private void BeginMoveToPoint(Vector2 targetPoint, MovementType movementType) {
            _moveRoutine = StartCoroutine(MoveToPoint(targetPoint));
        }

        /// <summary>
        /// Any bob is stopped so the two routines don't both move the transform. The loop ends
        /// within 0.01 of the offset target. For example, a MaxSpeed of 4 at a deltaTime of 0.02
        /// covers 0.08 units a frame.
        /// </summary>
        private IEnumerator MoveToPoint(Vector2 targetPoint) {
            if(_bobRoutine != null) { StopCoroutine(_bobRoutine); }

            targetPoint += BubbleOffset;
            var hasReachedTarget = false;
            
            while(!hasReachedTarget) {
                transform.position = Vector2.MoveTowards(transform.position, targetPoint, Time.deltaTime * MaxSpeed);

                if((targetPoint - (Vector2)transform.position).magnitude <= 0.01f) {
                    hasReachedTarget = true;
                }

                yield return null;
            }
        }

        public virtual void SetDisplayTraitMatchIcon(bool display) { }

        public Vector2 GetTargetDelta(Vector2 targetPoint) {
            return targetPoint - (Vector2)transform.position;
        }

        /// <summary>
        /// StopAllCoroutines also ends bobbing, trait icon and move routines before following
        /// starts.
        /// </summary>
        public void SetTarget(Transform target) {
            // clear any existing moveroutines
            StopAllCoroutines();
            _targetTransform = target;
            _moveRoutine = StartCoroutine(FollowTarget());
        }

        public void SetTargetBone(Transform targetTransform, AnimatorBase targetAnim, string bone) {
            // clear any existing moveroutines
            StopAllCoroutines();
            _targetTransform = targetTransform;
            TargetAnimator = targetAnim;
            _moveRoutine = StartCoroutine(FollowTarget(bone));
        }

        /// <summary>
        /// The same alpha goes to the body and both trails: 1 when focused and 0.75 otherwise. It
        /// is returned so callers can apply it to their own sprites.
        /// </summary>
        public virtual float SetFocus(bool focus) {
            var color = _renderer.color;
            var trail1Color = _trail1.color;
            var trail2Color = _trail2.color;

            var newAlpha = focus ? 1f : 0.75f;
            color.a = newAlpha;
            trail1Color.a = newAlpha;
            trail2Color.a = newAlpha;

            _renderer.color = color;
            _trail1.color = trail1Color;
            _trail2.color = trail2Color;

            return newAlpha;
        }

        public virtual void SetupTraits(CatTrait[] traits) { }

        public virtual void SetAlert(bool alert) { }

        /// <summary>
        /// Leaving furniture mode restores the visibility that was requested while the mode was
        /// active.
        /// </summary>
        public void HandleFurnitureModeSet(bool furnitureModeActive) {
            if(furnitureModeActive) {
                SetThoughtBubbleActive(false);
            } else {
                SetThoughtBubbleActive(WantsToShow);
            }
        }

        public void HandleSnapshotModeEntered() {
            SetThoughtBubbleActive(false);
        }

        public void HandleSnapshotModeExited() {
            SetThoughtBubbleActive(WantsToShow);
        }

        public void TryShow() {
            // WantsToShow is set before the mode checks, so a show request made during furniture
            // or snapshot mode takes effect when that mode ends.
            WantsToShow = true;
            if(_furnitureManager.IsFurnitureModeActive()) { return; }
            if(_snapshotModeManager.SnapshotModeIsActive) { return; }
            
            SetThoughtBubbleActive(true);
        }

        public void Hide() {
            WantsToShow = false;
            SetThoughtBubbleActive(false);
        }

        public void SetThoughtBubbleActive(bool active) {
            // A missing renderer means the bubble is being torn down, so only the manager
            // subscriptions are removed.
            if(_renderer == null) {
                // destruction race condition
                OnDestroy();
                return;
            }

            // The collider is switched together with the sprite, so a hidden bubble can't receive
            // taps.
            _renderer.gameObject.SetActive(active);
            _collider.enabled = active;
        }

        public void JumpToPoint(Vector2 point) {
            transform.position = (point + BubbleOffset);
        }

        public override void OnTapStart(PointerEventData data) {
            // Taps on the bubble are passed to the BehaviourBase held in _behaviour.
            _behaviour.OnTapStart(data);
        }

        public void CancelMove() {
            // Only the move or follow routine is stopped, and any other coroutine keeps running.
            if(_moveRoutine != null) { StopCoroutine(_moveRoutine); }
        }

        public void OnDestroy() {
            _furnitureManager.OnFurnitureModeSet -= HandleFurnitureModeSet;
            _snapshotModeManager.OnSnapshotModeEntered -= HandleSnapshotModeEntered;
            _snapshotModeManager.OnSnapshotModeExited -= HandleSnapshotModeExited;
        }

        public void Kill() {
            // Destroying the object leads Unity to call OnDestroy, which removes the event
            // subscriptions.
            Destroy(gameObject);
        }
    }
}
