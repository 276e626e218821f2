/*
 * Runs a TV that loops a commercial while a cat watches and can also be switched on and off
 * directly. RunCatInteraction starts the cat's TV clip and the commercial, then sets the Off clip
 * when the interaction ends. ToggleCommercial flips ShowIsPlaying and plays the clip that matches
 * the new value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CatCafe.Animators;
using UnityEngine.EventSystems;

namespace CatCafe.Animators
{
public class InteractiveTV : InteractiveFurnitureAnimatorBase
{
	private Vector2 _interactionPointOffset = new Vector2(0, -0.91f);
        public bool ShowIsPlaying;

        // Start is called before the first frame update
        new protected void Start()
	{
            base.Start();
            FurnitureInteraction.transform.localPosition = _interactionPointOffset;
    }

	override protected IEnumerator RunCatInteraction(CatCafe.Instances.CatInstance cat)
	{
            CatCafe.Animators.CatAnimator catAnimator = cat.Behaviour.AI.Animator as CatCafe.Animators.CatAnimator;

            catAnimator.SetAnimation("Int_Tv");
            _animationState.SetAnimation(0, "Commercial", true );

            while (IsInteractingWithCat)
            {
                yield return null;
            }
            _animationState.SetAnimation(0, "Off", true );
    }

        /// <summary>
        /// Forwards a pointer press to ToggleCommercial.
        /// </summary>
        void OnPointerDownDelegate(PointerEventData data)
        {
            ToggleCommercial();
        }

        public void ToggleCommercial()
        {
                ShowIsPlaying = !ShowIsPlaying;
                if(ShowIsPlaying)
                {
                        _animationState.SetAnimation(0, "Commercial", true);
                }
                else
                {
                        _animationState.SetAnimation(0, "Off", true);
                }
        }

        /// <summary>
        /// Overridden to do nothing, so a cat watching the TV reserves no cells.
        /// </summary>
        override protected void ReserveCellsForCat()
        {
                // TV has no cells to reserve.
                return;
        }
}
}
