/*
 * Plays a looping butterfly clip on the furniture while the cat plays its own butterfly clip
 * facing right. When the interaction ends, the furniture switches to its Off clip. Start moves the
 * interaction point to a fixed offset, and the initial skin name this class gives is always
 * Gothic.
 */
using CatCafe.Animators;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CatCafe.Animators
{
public class InteractiveButterfly : InteractiveFurnitureAnimatorBase
{
        private Vector2 _interactionPointOffset = new Vector2(0.63f, -0.11f);

        // Start is called before the first frame update
        new protected void Start()
	{
            base.Start();
            FurnitureInteraction.transform.localPosition = _interactionPointOffset;
    }


	override protected IEnumerator RunCatInteraction(CatCafe.Instances.CatInstance cat)
	{
            CatCafe.Animators.CatAnimator catAnimator = cat.Behaviour.AI.Animator as CatCafe.Animators.CatAnimator;
            catAnimator.SetFaceRight(true);

            _animationState.SetAnimation(0, "Int_Butterfly", true);
            catAnimator.SetAnimation("Int_Butterfly");

            while (IsInteractingWithCat)
            {
                yield return null;
            }
                _animationState.SetAnimation(0, "Off", false);
    }

        protected override string FindInitialSkinName() { return "Gothic";  }
}
}
