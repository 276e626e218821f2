using System.Collections.Generic;
using CatCafe.Enums;
using CatCafe.Interfaces;
using CatCafe.Managers;
using Runaway.Extensions;
using Spine;
using Spine.Unity;
using UnityEngine;
using Zenject;

namespace CatCafe.Animators
{
    /// <summary>
    /// Drives a Spine skeleton by AnimationMode. Each mode names one or more looping poses, one
    /// picked at random, optionally led in by a one-shot from _modesToPres. While a pose loops, one
    /// of its tick variants from _posesToTicks plays now and then: for its _ticksToDurations time
    /// when listed, otherwise once. Subclasses fill the tables and call ReadyForStartup; from the
    /// game start the animator is ticked, and each tick also re-sorts its renderers by position.
    /// </summary>
    public class AnimatorBase : MonoBehaviour, IRenderer, IGameStartable, IGameTickable
    {
        private const float TICK_INTERVAL_MIN = 5f;
        private const float TICK_INTERVAL_MAX = 12f;

        public SkeletonAnimation SkeletonAnimation;
        public MeshRenderer BaseRenderer;
        public bool ShouldUpdateRendererSortingOrder = true;

        public AnimationMode CurrentMode { get; private set; }

        [Inject] protected StartableManager _startableManager;

        protected Spine.AnimationState _animationState;

        // Empty until a subclass fills them, so a lookup never meets null.
        protected Dictionary<AnimationMode, string[]> _modesToPoses = new Dictionary<AnimationMode, string[]>();
        protected Dictionary<AnimationMode, string[]> _modesToPres = new Dictionary<AnimationMode, string[]>();
        protected Dictionary<string, List<string>> _posesToTicks = new Dictionary<string, List<string>>();
        protected Dictionary<string, float> _ticksToDurations = new Dictionary<string, float>();

        /// <summary>
        /// Added to every renderer's position-based sorting order.
        /// </summary>
        protected int _sortingLayerOffset;

        private string _currentPose;
        private bool _ticksEnabled = true;
        private bool _playingTick;
        private float _tickTimer;
        private bool _isFacingRight;

        #region Startup

        protected void ReadyForStartup()
        {
            _startableManager.RegisterForStartup(this);
        }

        public virtual void GameStarted()
        {
            _startableManager.RegisterForTickUpdates(this);
        }

        public virtual void Tick()
        {
            if (ShouldUpdateRendererSortingOrder)
            {
                UpdateRendererSortingOrders();
            }

            if (_ticksEnabled)
            {
                UpdatePoseTicks();
            }
        }

        protected virtual void OnDestroy()
        {
            _startableManager.UnregisterForTickUpdates(this);
            _startableManager.DeregisterForStartup(this);
        }

        #endregion

        #region Modes and animations

        public AnimationMode GetCurrentMode()
        {
            return CurrentMode;
        }

        /// <summary>
        /// A mode without poses in the table is reported and ignored.
        /// </summary>
        public virtual void SetMode(AnimationMode mode)
        {
            string[] poses;
            if (!_modesToPoses.TryGetValue(mode, out poses))
            {
                Debug.LogWarningFormat("{0} has no animation for mode {1}", name, mode);
                return;
            }

            CurrentMode = mode;
            _currentPose = poses.RandomItem();

            string[] pres;
            float leadIn = 0f;
            if (_modesToPres.TryGetValue(mode, out pres))
            {
                leadIn = _animationState.SetAnimation(0, pres.RandomItem(), false).Animation.Duration;
                _animationState.AddAnimation(0, _currentPose, true, 0f);
            }
            else
            {
                _animationState.SetAnimation(0, _currentPose, true);
            }

            ScheduleNextTick(leadIn);
        }

        /// <summary>
        /// Loops the animation; it becomes the pose that one-shots return to.
        /// </summary>
        public void SetAnimation(string animation)
        {
            _animationState.SetAnimation(0, animation, true);
            _currentPose = animation;
            ScheduleNextTick(0f);
        }

        /// <summary>
        /// Appends a looping animation after the current one; it becomes the pose.
        /// </summary>
        public void QueueAnimation(string animation)
        {
            _animationState.AddAnimation(0, animation, true, 0f);
            _currentPose = animation;
            ScheduleNextTick(0f);
        }

        public float QueueAnimationAndGetDuration(string animation)
        {
            float duration = _animationState.AddAnimation(0, animation, false, 0f).Animation.Duration;
            ScheduleNextTick(duration);
            return duration;
        }

        /// <summary>
        /// Plays the animation once, then the current pose loops again.
        /// </summary>
        public virtual void PlayAnimationOneShot(string animation)
        {
            PlayOnce(animation);
        }

        public virtual float PlayAnimationAndGetDuration(string animation)
        {
            return PlayOnce(animation).Animation.Duration;
        }

        public void SetAnimationSpeedModifier(float modifier)
        {
            _animationState.TimeScale = modifier;
        }

        /// <summary>
        /// Stops the pose tick variants, so only explicit plays change the animation.
        /// </summary>
        public void DisableAnimatorTicks()
        {
            _ticksEnabled = false;
        }

        /// <summary>
        /// Lets the pose tick variants play again after DisableAnimatorTicks.
        /// </summary>
        public void ResumeCoroutines()
        {
            _ticksEnabled = true;
            ScheduleNextTick(0f);
        }

        private TrackEntry PlayOnce(string animation)
        {
            TrackEntry entry = _animationState.SetAnimation(0, animation, false);
            if (_currentPose != null)
            {
                _animationState.AddAnimation(0, _currentPose, true, 0f);
            }

            ScheduleNextTick(entry.Animation.Duration);
            return entry;
        }

        private void ScheduleNextTick(float delay)
        {
            _playingTick = false;
            _tickTimer = delay + Random.Range(TICK_INTERVAL_MIN, TICK_INTERVAL_MAX);
        }

        private void UpdatePoseTicks()
        {
            List<string> ticks;
            if (_currentPose == null || !_posesToTicks.TryGetValue(_currentPose, out ticks) || ticks.Count == 0)
            {
                return;
            }

            _tickTimer -= Time.deltaTime;
            if (_tickTimer > 0f)
            {
                return;
            }

            if (_playingTick)
            {
                _animationState.SetAnimation(0, _currentPose, true);
                ScheduleNextTick(0f);
                return;
            }

            string tick = ticks.RandomItem();
            float duration;
            bool timed = _ticksToDurations.TryGetValue(tick, out duration);
            TrackEntry entry = _animationState.SetAnimation(0, tick, timed);

            _playingTick = true;
            _tickTimer = timed ? duration : entry.Animation.Duration;
        }

        #endregion

        #region Facing

        /// <summary>
        /// Callers pass true when the character should look towards negative x (BehaviourBase
        /// does so while walking left); the skeleton is then mirrored.
        /// </summary>
        public void SetFaceRight(bool right)
        {
            _isFacingRight = right;
            if (SkeletonAnimation != null)
            {
                SkeletonAnimation.Skeleton.ScaleX = right ? -1f : 1f;
            }
        }

        public bool GetIsFacingRight()
        {
            return _isFacingRight;
        }

        #endregion

        #region Sorting

        /// <summary>
        /// Lower on screen draws in front; y outweighs x ten to one. Example: (2, 3) gives
        /// -3000 - 200 = -3200.
        /// </summary>
        protected int CalculateSortingOrderFromCoordinate(Vector2 position)
        {
            return -(int)(position.y * 1000) - (int)(position.x * 100);
        }

        public virtual void UpdateRendererSortingOrders()
        {
            if (BaseRenderer != null)
            {
                BaseRenderer.sortingOrder = CalculateSortingOrderFromCoordinate(transform.position) + _sortingLayerOffset;
            }
        }

        public virtual void ResetRendererSortingOrders()
        {
            _sortingLayerOffset = 0;
        }

        public void SetSortingLayer(string sortingLayer)
        {
            foreach (MeshRenderer meshRenderer in GetComponentsInChildren<MeshRenderer>())
            {
                meshRenderer.sortingLayerName = sortingLayer;
            }
        }

        #endregion

        #region Renderer

        public Vector2 GetRendererSize()
        {
            return BaseRenderer.bounds.size;
        }

        public void SetAnimatorOffset(Vector2 offset)
        {
            transform.localPosition = offset;
        }

        public void SetRendererTint(Color color)
        {
            Skeleton skeleton = SkeletonAnimation.Skeleton;
            skeleton.R = color.r;
            skeleton.G = color.g;
            skeleton.B = color.b;
            skeleton.A = color.a;
        }

        public void ResetRendererTint()
        {
            SetRendererTint(Color.white);
        }

        #endregion
    }
}
