using System.Collections.Generic;
using CatCafe.Enums;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace CatCafe.Animators
{
    /// <summary>
    /// Spine animator for thought bubbles with a three-step form, idle and unform cycle.
    /// </summary>
    public class ThoughtBubbleAnimator : AnimatorBase
    {
        public void SetupAnimator()
        {
            // Each mode maps to one animation name, which must exist in the Spine skeleton data.
            _modesToPoses = new Dictionary<AnimationMode, string[]>()
            {
                {AnimationMode.Forming, new []{"Forming"}},
                {AnimationMode.Idle, new []{"Idle"}},
                {AnimationMode.Unforming, new []{"Unforming"}},
            };

            SkeletonAnimation = GetComponentInChildren<SkeletonAnimation>();
            _animationState = SkeletonAnimation.AnimationState;
            BaseRenderer = GetComponentInChildren<MeshRenderer>();

            // Called last, after the skeleton, state and renderer are assigned.
            ReadyForStartup();
        }

        public override void SetMode(AnimationMode mode)
        {
            base.SetMode(mode);
        }
    }
}
