using System.Collections;
using System.Linq;
using UnityEngine;

namespace CatCafe.Behaviours
{
    /// <summary>
    /// The follow and trait-icon routines that bubbles override; the defaults keep the bubble on
    /// its target without smoothing and have no trait icon.
    /// </summary>
    public partial class ThoughtBubbleBase
    {
        /// <summary>
        /// Runs until the target is cleared or destroyed.
        /// </summary>
        protected virtual IEnumerator FollowTarget()
        {
            while (_targetTransform != null)
            {
                transform.position = (Vector2)_targetTransform.position + BubbleOffset;
                yield return 0;
            }
        }

        /// <summary>
        /// Follows the named bone of TargetAnimator's skeleton, whose position is turned into
        /// world space through the target transform.
        /// </summary>
        protected virtual IEnumerator FollowTarget(string bone)
        {
            Spine.Bone targetBone = TargetAnimator.SkeletonAnimation.Skeleton.Bones.Where(i => i.Data.Name == bone).FirstOrDefault();

            while (_targetTransform != null)
            {
                transform.position = (Vector2)_targetTransform.TransformPoint(new Vector2(targetBone.WorldX, targetBone.WorldY)) + BoneOffset;
                yield return 0;
            }
        }

        protected virtual IEnumerator TransitionTraitMatchIcon(bool transitionIn)
        {
            yield break;
        }
    }
}
