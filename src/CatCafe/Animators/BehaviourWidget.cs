/*
 * Shows and hides a visual widget attached to a behaviour, combining the caller's wish to show it
 * (WantsToShow) with furniture mode, snapshot mode and a disabled flag. Initialize must run first:
 * it stores the two managers and subscribes to their mode events, TryShow queries those managers,
 * and OnDestroy unsubscribes. Every visibility change goes through the virtual SetDisplayWidget,
 * which by default toggles the whole GameObject, so subclasses can replace how the widget appears.
 * A separate routine pins the widget to a Spine bone of a behaviour every frame and restarts
 * whenever the object is enabled again.
 */
using System.Collections;
using CatCafe.Behaviours;
using CatCafe.Enums;
using CatCafe.Managers;
using Spine;
using UnityEngine;
using Zenject;
using Color = UnityEngine.Color;

namespace CatCafe.Animators
{
    /// <summary>
    ///     Renders a widget that's meant to be displayed on behaviours to add visual information.
    ///     Such as the heart above the Behaviour's head, or the names of the Behaviour Interactable Sockets.
    /// </summary>
    public partial class BehaviourWidget : MonoBehaviour, IRenderer
    {
        // Public Variables

        public bool WantsToShow;
        /// <summary>
        /// Colour that ResetRendererTint restores into _currentColor.
        /// </summary>
        public readonly Color DefaultTint = Color.white;

        // Protected Variables
        protected bool _widgetIsActive;
        protected bool _widgetIsDisabled;
        protected Color _currentColor = Color.white;
        protected const float WIDGET_FADE_IN_SPEED = 1.2f;
        protected const float WIDGET_FADE_OUT_SPEED = 0.6f;
        protected float _widgetDisplayCooldown;

        /// <summary>
        /// Also holds the peek routine started by PeekAtWidget, so BeginFadeWidget and
        /// SetWidgetActive can stop a running peek through this handle.
        /// </summary>
        private Coroutine _widgetFadeCoroutine;

        protected FurnitureManager _furnitureManager;
        protected SnapshotModeManager _snapshotModeManager;

        private Coroutine _peekCoroutine;
        private Coroutine _followBoneCoroutine;
        /// <summary>
        /// The follow parameters are kept so OnEnable can restart the follow. Nothing here clears
        /// them, so once a follow is set it resumes on every enable.
        /// </summary>
        private BehaviourBase _followTarget;
        private Bone _followTargetBone;
        private Vector2 _followTargetOffset;

        #region Setup + Teardown

        /// <summary>
        /// Called by Zenject injection. TryShow and OnDestroy both dereference the managers stored
        /// here.
        /// </summary>
        [Inject]
        public void Initialize(FurnitureManager furnitureManager, SnapshotModeManager snapshotModeManager)
        {
            _furnitureManager = furnitureManager;
            _snapshotModeManager = snapshotModeManager;

            // Subscribe to the manager events
            _furnitureManager.OnFurnitureModeSet += HandleFurnitureModeSet;
            _snapshotModeManager.OnSnapshotModeEntered += HandleSnapshotModeEntered;
            _snapshotModeManager.OnSnapshotModeExited += HandleSnapshotModeExited;
        }

        /// <summary>
        /// Entering furniture mode hides the widget without touching WantsToShow, so leaving the
        /// mode restores whatever was last requested.
        /// </summary>
        public virtual void HandleFurnitureModeSet(bool furnitureModeSet)
        {
            if (furnitureModeSet)
                SetDisplayWidget(false);
            else
                SetDisplayWidget(WantsToShow);
        }

        public virtual void HandleSnapshotModeEntered()
        {
            SetDisplayWidget(false);
        }

        public virtual void HandleSnapshotModeExited()
        {
            // Re-applies the last request. For example, if Hide was called during snapshot mode,
            // the widget stays hidden after exiting.
            SetDisplayWidget(WantsToShow);
        }

        #endregion /Setup + Teardown

        #region Widget Functions

        public void Hide()
        {
            WantsToShow = false;

            SetDisplayWidget(false);
        }

        public void TryShow()
        {
            // The wish is recorded even when the checks below block the display, so a later
            // furniture or snapshot mode exit can still show the widget.
            WantsToShow = true;

            if (_furnitureManager.IsFurnitureModeActive() || _snapshotModeManager.SnapshotModeIsActive ||
                _widgetIsDisabled)
                return;

            SetDisplayWidget(true);
        }

        /// <summary>
        /// Skips the mode and disabled checks that TryShow applies.
        /// </summary>
        public void ForceShow()
        {
            WantsToShow = true;

            SetDisplayWidget(true);
        }

        // Overridable for when widgets have multiple renderers to turn off
        protected virtual void SetDisplayWidget(bool active)
        {
            gameObject.SetActive(active);
        }

        /// <summary>
        /// The disabled flag only gates TryShow, and WantsToShow is left unchanged. Passing false
        /// clears the flag but does not show the widget by itself.
        /// </summary>
        public void SetWidgetDisabled(bool disabled)
        {
            if (disabled) SetDisplayWidget(false);

            _widgetIsDisabled = disabled;
        }

        /// <summary>
        /// Cancels any running fade or peek first, then applies the state directly. WantsToShow is
        /// not changed.
        /// </summary>
        public void SetWidgetActive(bool active)
        {
            _widgetIsActive = active;

            if (_widgetFadeCoroutine != null)
                StopCoroutine(_widgetFadeCoroutine);

            if (_peekCoroutine != null)
                StopCoroutine(_peekCoroutine);

            SetDisplayWidget(active);
        }

        public void BeginFadeWidget(bool fadingIn)
        {
            if (_widgetFadeCoroutine != null)
                StopCoroutine(_widgetFadeCoroutine);

            _widgetFadeCoroutine = StartCoroutine(FadeWidget(fadingIn));
        }

        public void PeekAtWidget(float duration)
        {
            if (_peekCoroutine != null) StopCoroutine(_peekCoroutine);

            // The same routine handle goes into both fields, so either stop path cancels it.
            _peekCoroutine = _widgetFadeCoroutine = StartCoroutine(PeekAtWidgetRoutine(duration));
        }

        public void StartFollowBehaviour(BehaviourBase behaviour, Bone bone, Vector2 followerOffset)
        {
            if (_followBoneCoroutine != null)
                StopCoroutine(_followBoneCoroutine);

            _followTarget = behaviour;
            _followTargetBone = bone;
            _followTargetOffset = followerOffset;

            // Coroutines cannot start from an inactive object, so while this widget is inactive the
            // follow is stored and begins in OnEnable; any earlier follow has already been stopped.
            if (gameObject.activeInHierarchy)
                _followBoneCoroutine = StartCoroutine(FollowBehaviour(behaviour, bone, followerOffset));
        }

        private void OnEnable()
        {
            // Unity stops a GameObject's coroutines when it is deactivated, so a stored follow is
            // restarted here each time the object is enabled again.
            if (_followTarget != null)
                _followBoneCoroutine =
                    StartCoroutine(FollowBehaviour(_followTarget, _followTargetBone, _followTargetOffset));
        }

        /// <summary>
        /// The bone's world coordinates are relative to the skeleton, so TransformPoint maps them
        /// through the behaviour's transform before the offset is added in world units. For
        /// example, bone (1, 2), an unscaled behaviour at (10, 0) and offset (0, 0.5) give (11,
        /// 2.5). The loop never ends on its own and runs until the coroutine is stopped.
        /// </summary>
        private IEnumerator FollowBehaviour(BehaviourBase behaviour, Bone bone, Vector2 followerOffset)
        {
            while (true)
            {
                // Get the target's bone position and update ours
                Vector2 targetBonePosition =
                    behaviour.transform.TransformPoint(new Vector2(bone.WorldX, bone.WorldY));
                transform.position = targetBonePosition + followerOffset;
                // Waits one frame before updating again.
                yield return 0;
            }
        }

        #endregion /Widget Functions

        #region Teardown

        /// <summary>
        /// Removes the handlers added in Initialize so the managers do not keep calling into a
        /// destroyed widget.
        /// </summary>
        public void OnDestroy()
        {
            // Unsubscribe from managers
            _furnitureManager.OnFurnitureModeSet -= HandleFurnitureModeSet;
            _snapshotModeManager.OnSnapshotModeEntered -= HandleSnapshotModeEntered;
            _snapshotModeManager.OnSnapshotModeExited -= HandleSnapshotModeExited;
        }

        #endregion /Teardown

        #region Renderer Overrides

        /// <summary>
        /// The colour is only stored here and is not applied to any renderer in this method.
        /// </summary>
        public void SetRendererTint(Color color)
        {
            _currentColor = color;
        }

        public void ResetRendererTint()
        {
            _currentColor = DefaultTint;
        }

        #endregion /Renderer Overrides
    }
}
