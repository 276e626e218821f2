using CatCafe.Enums;
using System.Collections.Generic;
using Spine;
using UnityEngine;

using SkeletonAnimation = Spine.Unity.SkeletonAnimation;

namespace CatCafe.Animators
{
    /// <summary>
    /// One-shot Spine effect played when traits match; hidden until first played.
    /// </summary>
    public class TraitMatchEffect : AnimatorBase
    {
        private MeshRenderer _renderer;

        public void SetupAnimator()
        {
            _modesToPoses = new Dictionary<AnimationMode, string[]>()
            {
                {AnimationMode.NormalMatch, new[]{"Normal"}},
                {AnimationMode.PerfectMatch, new[]{"Perfect"}},
            };

            // Empty pre-animation map, so no mode has a lead-in animation.
            _modesToPres = new Dictionary<AnimationMode, string[]>();

            SkeletonAnimation = GetComponentInChildren<SkeletonAnimation>();
            _animationState = SkeletonAnimation.AnimationState;
            BaseRenderer = GetComponentInChildren<MeshRenderer>();

            // The effect does not tick on its own schedule; it only advances through explicit
            // plays.
            DisableAnimatorTicks();

            _renderer = GetComponent<MeshRenderer>();
            _renderer.enabled = false;

            // Fixed sorting order, with automatic sorting updates turned off so the base class
            // keeps this value.
            _renderer.sortingOrder = -1000;
            ShouldUpdateRendererSortingOrder = false;
        }
        
        public override void PlayAnimationOneShot(string animation)
        {
            // The renderer starts disabled in setup, so it must be enabled before the first play
            // or nothing shows.
            _renderer.enabled = true;
            base.PlayAnimationOneShot(animation);
        }
    }
}
