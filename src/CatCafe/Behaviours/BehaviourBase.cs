/*
 * Moves a game object toward a point one frame at a time, either in a straight line or along the
 * waypoints of its NavigationAgent. It turns the AI animator to face the direction of travel and
 * fires OnDestinationReached on arrival, which by default tells the AI. Only one move coroutine
 * runs at a time, because starting a move or cancelling one first releases the agent's last
 * reservation and stops the previous routine. Awake registers for tick updates so Tick can drive
 * the AI, and OnDestroy unregisters. The class also hides renderers and colliders for furniture
 * and snapshot modes and builds a shadow child.
 */
namespace CatCafe.Behaviours {
    using CatCafe.AI;
    using CatCafe.CameraControl;
    using CatCafe.Enums;
    using CatCafe.Interfaces;
    using CatCafe.Managers;
    using CatCafe.Navigation;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using Zenject;

    public class BehaviourBase : InteractableBehaviour, IGameTickable {
        public delegate void OnDestinationReachedHandler();

        [Inject] private ShadowBehaviour.Factory _shadowFactory;
        [Inject] protected StartableManager _startableManager;
        
        private CameraPanner _cameraPanner;
        protected ShadowBehaviour _shadow;

        /// <summary>
        /// Awake points this at HandleOnDestinationReached. Each movement routine invokes it once
        /// when it finishes, so whatever is assigned here after Awake runs on every arrival.
        /// </summary>
        public OnDestinationReachedHandler OnDestinationReached;

        public CatCafe.Instances.ItemInstance ItemInstance;
        public AIBase AI;
        public NavigationAgent NavigationAgent;
        public NavigationObstacle NavigationObstacle;
        public SnapToGrid SnapToGrid;

        /// <summary>
        /// Speeds are in units per second before the modifier and frame time are applied. For
        /// example, Run with modifier 1 at a deltaTime of 0.02 moves 2.1 × 1 × 0.02 = 0.042 units a
        /// frame. A MovementType missing from this dictionary makes the indexer throw.
        /// </summary>
        public Dictionary<MovementType, float> MovementTypesToSpeeds = new Dictionary<MovementType, float> {
            { MovementType.Walk, 1f },
            { MovementType.Run, 2.1f },
            { MovementType.Crawl, 0.6f }
        };

        /// <summary>
        /// Holds the one active movement coroutine, so that a new move or a cancel can stop it
        /// before anything else moves the transform.
        /// </summary>
        private Coroutine _moveRoutine;

        public bool IsSelected;
        
        /// <summary>
        /// Set false when a move routine starts and true only when it completes. CancelMove leaves
        /// it false.
        /// </summary>
        public bool HasReachedTarget {get; private set;} 

        /// <summary>
        /// _startableManager must already be injected here, because registration happens in Awake.
        /// Camera.main needs a CameraPanner in its children for SwitchInputToCameraPanner to work
        /// later.
        /// </summary>
        protected virtual void Awake() {
            OnDestinationReached = new OnDestinationReachedHandler(HandleOnDestinationReached);
            _cameraPanner = Camera.main.GetComponentInChildren<CameraPanner>();
            
            _startableManager.RegisterForTickUpdates(this);
        }
        
        public virtual void Tick() {
            // Ticks arrive through the manager registration, and the frame delta is forwarded only
            // when an AI is assigned.
            if(AI != null) {
                AI.Tick(Time.deltaTime);
            }
        }

        private void HandleOnDestinationReached() {
            // This runs on every arrival and dereferences AI without a check.
            AI.BehaviourHasReachedTarget();
        }

        public void RefreshNavigation() {
            NavigationAgent.ReserveCurrentPosition();
        }

        public void BeginMoveToPoint(Vector2 point, MovementType movementType, bool forceMove,  float moveSpeedModifier) {
            BeginMoveToPoint(point, movementType, forceMove, moveSpeedModifier, false);
        }

        /// <summary>
        /// The old destination is released and the running routine stopped first, so two coroutines
        /// never fight over the transform. With no agent, or when forceMove is set, the object goes
        /// straight to the point and obstacles are ignored. Otherwise nextBest is passed through to
        /// the agent's pathing.
        /// </summary>
        public void BeginMoveToPoint(Vector2 point, MovementType movementType, bool forceMove, float moveSpeedModifier, bool nextBest) {
            // clear existing reservation
            if(NavigationAgent != null) { NavigationAgent.UnreserveLastDestination(); }

            // safety check - stop current move routine
            if(_moveRoutine != null) { StopCoroutine(_moveRoutine); }

            if(NavigationAgent == null || forceMove) {
                // straight line
                _moveRoutine = StartCoroutine(MoveToPoint(point, movementType, moveSpeedModifier));
            } else {
                _moveRoutine = StartCoroutine(NavigateToPoint(point, movementType, moveSpeedModifier, nextBest));
            }
        }

        private IEnumerator MoveToPoint(Vector2 targetPoint, MovementType movementType, float moveSpeedModifier) {
            HasReachedTarget = false;
            
            while(!HasReachedTarget) {
                // Vector2.MoveTowards never overshoots and returns the target exactly once the
                // step covers the remaining distance. The next line keeps the original z value.
                var newPoint = Vector2.MoveTowards(transform.position, targetPoint, MovementTypesToSpeeds[movementType] * moveSpeedModifier * Time.deltaTime);

                transform.position = new Vector3(newPoint.x, newPoint.y, transform.position.z);
                Debug.DrawLine(transform.position, targetPoint, Color.green);

                // Facing is only updated when there is a horizontal difference, so purely vertical
                // moves keep the current facing. The flag is true when the target lies to the
                // left: a target at x 3 seen from x 5 gives -2, which passes true.
                if(Math.Abs((targetPoint - (Vector2)transform.position).x) > float.Epsilon) {
                    AI.Animator.SetFaceRight((targetPoint - (Vector2)transform.position).x < 0f);
                }
                
                // The exact comparison works because MoveTowards lands exactly on the target. If
                // the speed modifier is 0, the routine keeps yielding every frame without ever
                // arriving.
                HasReachedTarget = (targetPoint - newPoint).magnitude <= float.Epsilon;

                yield return null;
            }

            OnDestinationReached();
        }

        private IEnumerator NavigateToPoint(Vector2 targetPoint, MovementType movementType, float moveSpeedModifier, bool nextBest) {
            HasReachedTarget = false;
            // The inner loop walks each waypoint in turn until it lands exactly on it, then asks
            // the agent for the next one. If the agent yields no points, arrival is reported
            // immediately.
            NavigationAgent.PathToPoint(targetPoint, nextBest);
            
            while(NavigationAgent.HasNextPoint()) {
                var nextPoint = NavigationAgent.GetNextPoint();

                var hasReachedWaypoint = false;
                while(!hasReachedWaypoint) {
                    var newPoint = Vector2.MoveTowards(transform.position, nextPoint, MovementTypesToSpeeds[movementType] * moveSpeedModifier * Time.deltaTime);

                    transform.position = new Vector3(newPoint.x, newPoint.y, transform.position.z);
                    Debug.DrawLine(transform.position, nextPoint, Color.green);
                    NavigationAgent.DrawPath();

                    if(Math.Abs((nextPoint - (Vector2)transform.position).x) > float.Epsilon) {
                        AI.Animator.SetFaceRight((nextPoint - (Vector2)transform.position).x < 0f);
                    }
                    
                    hasReachedWaypoint = (nextPoint - newPoint).magnitude <= float.Epsilon;

                    yield return null;
                }
            }

            HasReachedTarget = true;
            
            OnDestinationReached();
        }

        public void MoveToClosestFreeSpace() {
            MoveToClosestFreeSpace(MovementType.Walk, 1f);
        }

        public void MoveToClosestFreeSpace(MovementType movementType, float moveSpeedModifier) {
            // clear existing reservation
            if(NavigationAgent != null) { NavigationAgent.UnreserveLastDestination(); }

            // safety check - stop current move routine
            if(_moveRoutine != null) { StopCoroutine(_moveRoutine); }

            _moveRoutine = StartCoroutine(PathToClosestFreeSpace(movementType, moveSpeedModifier));
        }

        private IEnumerator PathToClosestFreeSpace(MovementType movementType, float moveSpeedModifier) {
            HasReachedTarget = false;
            
            // This routine works like NavigateToPoint, but the agent chooses the destination. It
            // needs a non-null NavigationAgent, because unlike BeginMoveToPoint it has no
            // straight-line fallback.
            NavigationAgent.PathToClosestFreeSpace();
            while(NavigationAgent.HasNextPoint()) {
                var nextPoint = NavigationAgent.GetNextPoint();

                var hasReachedWaypoint = false;
                while(!hasReachedWaypoint) {
                    var newPoint = Vector2.MoveTowards(transform.position, nextPoint, MovementTypesToSpeeds[movementType] * moveSpeedModifier * Time.deltaTime);

                    transform.position = new Vector3(newPoint.x, newPoint.y, transform.position.z);
                    Debug.DrawLine(transform.position, nextPoint, Color.green);
                    NavigationAgent.DrawPath();

                    if(Math.Abs((nextPoint - (Vector2)transform.position).x) > float.Epsilon) {
                        AI.Animator.SetFaceRight((nextPoint - (Vector2)transform.position).x < 0f);
                    }
                    
                    hasReachedWaypoint = (nextPoint - newPoint).magnitude <= float.Epsilon;

                    yield return null;
                }
            }

            HasReachedTarget = true;
            
            OnDestinationReached();
        }

        public void CancelMove() {
            // The agent re-reserves the spot where the object stopped. Neither
            // OnDestinationReached nor the HasReachedTarget flag changes.
            if(NavigationAgent != null) { NavigationAgent.UnreserveLastDestination(); NavigationAgent.ReserveCurrentPosition(); }
            // safety check - stop current move routine
            if(_moveRoutine != null) { StopCoroutine(_moveRoutine); }
        }

        /// <summary>
        /// Entering furniture mode hides the object and makes it untouchable, and leaving the mode
        /// restores both.
        /// </summary>
        public virtual void HandleFurnitureModeSet(bool furnitureModeSet) {
            SetRenderersActive(!furnitureModeSet);
            SetCollidersActive(!furnitureModeSet);
        }

        public virtual void HandleSnapshotModeEntered() {
            SetCollidersActive(false);
        }

        public virtual void HandleSnapshotModeExited() {
            SetCollidersActive(true);
        }

        public virtual void SetRenderersActive(bool active) {
            // GetComponentsInChildren includes this object and active children only, so renderers
            // on inactive children keep their state.
            var meshRenderers = GetComponentsInChildren<MeshRenderer>();
            foreach(var renderer in meshRenderers) {
                renderer.enabled = active;
            }
            
            var spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
            foreach(var renderer in spriteRenderers) {
                renderer.enabled = active;
            }

            // The shadow is toggled only when one has been generated.
            if(_shadow != null) { SetShadowVisible(active); }
        }

        public virtual void SetCollidersActive(bool active) {
            var colliders = GetComponentsInChildren<Collider2D>();
            foreach(var collider in colliders) {
                collider.enabled = active;
            }
        }

        /// <summary>
        /// Hands an ongoing pointer drag to the camera panner found in Awake, so a drag that starts
        /// on this object pans the camera instead.
        /// </summary>
        protected void SwitchInputToCameraPanner(PointerEventData eventData) {
            _cameraPanner.GrabInProgressDrag(eventData);
        }
        
        public virtual void OnDestroy() {
            // UnloadResource runs only when an AI is set. The tick unregistration below runs in
            // every case.
            if(AI != null) {
                UnloadResource();
                AI.Unsubscribe();
            }
            
            _startableManager.UnregisterForTickUpdates(this);
        }

        public virtual void UnloadResource() {
            
        }

        public void GenerateShadow() {
            // Any existing shadow is destroyed first, so repeated calls leave exactly one shadow.
            if(_shadow != null) { 
                Destroy(_shadow.gameObject);
                _shadow = null;
            }

            _shadow = _shadowFactory.Create();
            // Passing false keeps the local transform, so the shadow is positioned relative to
            // this object.
            _shadow.transform.SetParent(transform, false);
            
            _shadow.SetOpacity(0.35f);

            // With a BoxCollider2D, the shadow matches the collider size and sits 0.1 units below
            // centre. Without one, it uses a fixed 0.9 by 0.4 size at the default local position.
            var collider = GetComponent<BoxCollider2D>();
            if(collider != null) {
                _shadow.transform.localPosition = new Vector2(0f, -0.1f);
                _shadow.SetSize(collider.size);
            } else {
                var shadowSize = new Vector2(0.9f, 0.4f);
                _shadow.SetSize(shadowSize);
            }
        }
        
        public void SetShadowVisible(bool visible) {
            if(_shadow != null) { _shadow.SetShadowVisible(visible); }
        }
    }
}
