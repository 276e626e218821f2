/*
 * Drives a box that a cat climbs into. The box's Spine skeleton is split into a base mesh and a
 * front mesh so the cat can be drawn between them. Start moves the interaction point and starts
 * SetupRendererSeparators, which fills the two renderer fields one frame later. Update then
 * re-sorts both layers by world position every frame. RunCatInteraction plays matching cat and box
 * clips until the interaction ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CatCafe.Animators;
using CatCafe.Enums;
using Spine.Unity.Modules;
using Spine.Unity;
using Spine;
using Slot = Spine.Slot;

namespace CatCafe.Animators
{
public class InteractiveBox : InteractiveFurnitureAnimatorBase
{
	// Base rendering layer.
	private MeshRenderer _baseRenderer;
	// the front side of the box.
	private MeshRenderer _frontSideRenderer;
	// Interaction offset.
	private Vector2 _interactionPointOffset = new Vector2(-0.1f, -0.5f);

       // Used to offset the front rendering layer on top of the cat.
	private int frontPanelOffset = 5;

	protected new void Start()
	{
            base.Start();
            FurnitureInteraction.transform.localPosition = _interactionPointOffset;
            StartCoroutine(SetupRendererSeparators());
	}

	// Update is called once per frame
	void Update()
	{
                // Both layers share one sort order, so the front stays frontPanelOffset (5) steps
                // above the base. For example, box order 200 gives base 200 and front 205. The
                // renderer fields stay null until SetupRendererSeparators has run, hence the null
                // checks.
                int boxSortingOrder = CalculateSortingOrderFromCoordinate(FurnitureBehaviour.transform.position);

                if (_baseRenderer != null)
                {
                        _baseRenderer.sortingOrder = boxSortingOrder;
                }

                if (_frontSideRenderer != null)
                {
                        _frontSideRenderer.sortingOrder = boxSortingOrder + frontPanelOffset;
                }
	}

        // run the interaction logic.
        override protected IEnumerator RunCatInteraction(CatCafe.Instances.CatInstance cat)
        {
            CatCafe.Animators.CatAnimator catAnimator = cat.Behaviour.AI.Animator as CatCafe.Animators.CatAnimator;

            // The cat plays the entry clip and then the queued idle clip, while the box's track 0
            // plays the same entry once and then loops the idle.
            catAnimator.SetAnimation("Int_Box_Pre");
            catAnimator.QueueAnimation("Int_Box_Idle");

            catAnimator.ReferenceBehaviour = Instance.Behaviour as CatCafe.Behaviours.FurnitureBehaviour; 
            catAnimator.OffsetSortingOrder(1); // offset the cats depth to sit between front and back renders for the box.
            catAnimator.SetFaceRight(true);
            _animationState.SetAnimation(0, "Int_Box_Pre", false);
            _animationState.AddAnimation(0, "Int_Box_Idle", true, 0f);

            while (IsInteractingWithCat)
            {
	            yield return null;
            }
                // Once the interaction ends, the box replays its entry clip once rather than
                // staying on the idle loop.
                _animationState.SetAnimation(0, "Int_Box_Pre", false);
        }


        public IEnumerator SetupRendererSeparators()
        {
                // The split is deferred by one frame after Start, so the skeleton and its renderer
                // are read on a later frame.
                yield return null;

                var slot = this.SkeletonAnimation.Skeleton.FindSlot("Parts_Furniture/Box_B");

                // With Box_B as the only separator slot the skeleton splits into two parts: part 0
                // becomes the base renderer and part 1 the front panel.
                this.SkeletonAnimation.separatorSlots.Clear();
                this.SkeletonAnimation.separatorSlots.Add(slot);

                MeshRenderer mRenderer = this.SkeletonAnimation.GetComponent<MeshRenderer>();
                var renderSeparator = SkeletonRenderSeparator.AddToSkeletonRenderer(this.SkeletonAnimation, 0, 0, frontPanelOffset, mRenderer.sortingOrder, true);
                renderSeparator.enabled = true;
                _baseRenderer        = renderSeparator.partsRenderers[0].MeshRenderer;
                _frontSideRenderer   = renderSeparator.partsRenderers[1].MeshRenderer;

                // Refresh the skeleton render sep.
                this.SkeletonAnimation.gameObject.SetActive(false);
                this.SkeletonAnimation.gameObject.SetActive(true);
        }
}
}
