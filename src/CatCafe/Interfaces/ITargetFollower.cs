/*
 * Contract for objects that follow a Transform or a named bone of an AnimatorBase, or jump
 * straight to a 2D point.
 */
using UnityEngine;
using CatCafe.Animators;

namespace CatCafe.Interfaces
{
	public interface ITargetFollower {
		Transform TargetTransform { get; set; }
		AnimatorBase TargetAnimator { get; set; }
		
		void SetTarget(Transform target);
		void SetTargetBone(Transform target, AnimatorBase targetAnimator, string bone);

		void JumpToPoint(Vector2 targetPoint);
	}
}
