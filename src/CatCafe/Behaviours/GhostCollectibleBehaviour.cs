/*
 * A collectible that follows a target every frame, either a transform's position or a named Spine
 * bone on a target animator, moved by BoneOffset. It sets its icon's sorting order from the
 * target's y. SetTarget and SetTargetBone stop all coroutines first, so only one follow loop runs
 * at a time. Taps go to TapDelegate when one is set.
 */
using Spine.Unity;
using CatCafe.Animators;
using Zenject;
using System.Collections;
using CatCafe.Interfaces;
using Spine;
using System.Linq;
using UnityEngine.EventSystems;
using Runaway.Extensions;
using UnityEngine;
using CatCafe.AI;

namespace CatCafe.Behaviours
{
    public class GhostCollectibleBehaviour : CollectibleBehaviour, ITargetFollower
    {
        public class GhostFactory : Factory<GhostCollectibleBehaviour>
        {

        }

        public AIBase TapDelegate;
        public Transform TargetTransform { get; set; }
        public AnimatorBase TargetAnimator { get; set; }

        public Vector2 BoneOffset;

        private Coroutine _moveRoutine;

        protected override void Awake()
        {
            base.Awake();
            // By default the icon sits 0.8 units above the followed point. This is set in Awake,
            // so callers can change it afterward.
            BoneOffset = new Vector2(0, 0.8f);
        }

        public void SetTarget(Transform target)
        {
            // This also stops any other coroutine running on this component, not just an earlier
            // follow loop.
            StopAllCoroutines();
            TargetTransform = target;
            _moveRoutine = StartCoroutine(FollowTarget());
        }

        public void SetTargetBone(Transform targetTransform, AnimatorBase targetAnimator, string bone)
        {
            StopAllCoroutines();

            TargetTransform = targetTransform;
            TargetAnimator = targetAnimator;

            _moveRoutine = StartCoroutine(FollowTarget(bone));
        }

        IEnumerator FollowTarget()
        {

            // The loop ends once the target is null, which includes a destroyed Unity object.
            while (TargetTransform != null)
            {
                JumpToPoint(TargetTransform.position);
                // The icon sorts by the target's depth. A target at y = 1.2 gives order -1200. The
                // int cast rounds toward zero.
                _itemIcon.sortingOrder = -(int)(TargetTransform.transform.position.y * 1000);
                yield return 0;
            }
        }

        IEnumerator FollowTarget(string bone)
        {
            // The bone is looked up once by name when the routine starts. The name must match a
            // bone in the target's skeleton, and the same Bone object is then read every frame.
            Spine.Bone targetBone = TargetAnimator.SkeletonAnimation.Skeleton.Bones.Where(i => i.Data.Name == bone).FirstOrDefault();

            while (TargetTransform != null)
            {
                // The bone's world coordinates are treated as local to TargetTransform and turned
                // into a world point.
                Vector2 targetPoint = TargetTransform.TransformPoint(new Vector2(targetBone.WorldX, targetBone.WorldY));
                
                transform.position =    targetPoint + BoneOffset;

                _itemIcon.sortingOrder = -(int)(TargetTransform.transform.position.y * 1000);
                yield return 0;
            }
        }

        public void JumpToPoint(Vector2 point)
        {
            transform.position = point + BoneOffset;
        }

        public override void OnTapStart(PointerEventData data)
        {
            if (TapDelegate != null)
            {
                TapDelegate.HandleCollectibleChildTapped();
            }
        }

        public void StopFollowing()
        {
            // This stops only the routine started by the most recent SetTarget or SetTargetBone
            // call.
            StopCoroutine(_moveRoutine);
        }
    }
}
