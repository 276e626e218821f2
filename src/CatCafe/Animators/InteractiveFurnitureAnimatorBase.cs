using CatCafe.Behaviours;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Managers;
using UnityEngine;
using CatCafe.Data;
using CatCafe.Events;
using Runaway.Extensions;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using CatCafe.AI;
using Spine;
using DG.Tweening;

namespace CatCafe.Animators {
	/// <summary>
	/// Spine-driven renderer for furniture that a cat can interact with; subclasses override
	/// RunCatInteraction and FindInitialSkinName.
	/// </summary>
	public class InteractiveFurnitureAnimatorBase : RendererBase {
		public SkeletonAnimation SkeletonAnimation;
		//This is to have more control over the animator rather than just relying on IInteractiveFurniture interface, but you can feel free to put your custom logic there!
		protected Spine.AnimationState _animationState;

		protected ResourceManager _resourceManager;
		protected FurnitureManager _furnitureManager;
		protected MeshRenderer _animationRenderer;
		public FurnitureInteraction FurnitureInteraction;
		public FurnitureInstance Instance;
		public FurnitureAnimator BasicFurnitureAnimator;
		
		public bool IsInteractingWithCat = false;

		/**
       * Accessor to convert the FurnitureBehaviour's reference stored in Instance.Behaviour, to a FurnitureBehaviour class, for ease of access
       */
		public FurnitureBehaviour FurnitureBehaviour
		{
			get { return this.Instance.Behaviour as FurnitureBehaviour; }
		}
		
		protected void Start() {
			FurnitureInteraction = GetComponentInChildren<FurnitureInteraction>();
			
			FurnitureItemData furnitureData = this.Instance.Data as FurnitureItemData;
			
			//Update Renderer Offset
			BasicFurnitureAnimator.transform.localPosition = new Vector2(furnitureData.RendererOffsetX, furnitureData.RendererOffsetY);
			
			//Subscribe to events
			_furnitureManager.OnFurnitureModeSet += HandleFurnitureModeSet;
			//Only have foreground enabled when selected
			BasicFurnitureAnimator.ForegroundRenderer.enabled = false;
		}
		
		private void Update()
		{
			//Simulate 3D behaviour
			if (_animationRenderer != null)
			{
				// Lower and further right pieces get higher orders, so they draw in front.
				// Example: (2, 3) gives -3000 - 200 = -3200.
				_animationRenderer.sortingOrder = CalculateSortingOrderFromCoordinate(transform.position);
			}
		}

		/// <summary>
		/// Also calls Start so the fields are ready at once; Unity calls Start again later, which
		/// subscribes HandleFurnitureModeSet a second time.
		/// </summary>
		public void Setup(FurnitureInstance instance, ResourceManager resourceManager, FurnitureManager furnitureManager) {
			Instance = instance;
			_resourceManager = resourceManager;
			_furnitureManager = furnitureManager;
			
			SkeletonSetup();
			
			BasicFurnitureAnimator = GetComponentInChildren<FurnitureAnimator>();
			
			// Needs BasicFurnitureAnimator and Instance set above, since Start reads both.
			Start();
		}

		private void SkeletonSetup() {
			//Setup skeleton
			SkeletonAnimation = this.transform.SearchForNamedChild<SkeletonAnimation>("FurnitureRenderer/FurnitureSkeleton");
			SkeletonAnimation.skeletonDataAsset = _resourceManager.GetInteractiveFurnitureSkeletonDataAsset(Instance.ItemID);
			SkeletonAnimation.skeletonDataAsset.GetSkeletonData(false);
			
			SkeletonAnimation.initialSkinName = FindInitialSkinName();

			SkeletonAnimation.Initialize(true);
			
			_animationState = SkeletonAnimation.AnimationState;
			
			_animationRenderer = GetComponentInChildren<MeshRenderer>();
		}

		public void StartCatInteraction(CatInstance cat)
		{
			this.IsInteractingWithCat = true;
			StartCoroutine(RunCatInteraction(cat));
		}

		public void StopCatInteraction() {
			this.IsInteractingWithCat = false;
		}

		/// <summary>
		/// The base loop only waits, one frame per pass, until StopCatInteraction clears the flag.
		/// </summary>
		protected virtual IEnumerator RunCatInteraction(CatInstance cat) {
			while (this.IsInteractingWithCat)
			{
				yield return 0;
			}
		}
		
		/// <summary>
		/// Hook for furniture whose cat takes up extra cells; the cat's own agent already reserves
		/// the spot it walked to, so the base reserves nothing more.
		/// </summary>
		protected virtual void ReserveCellsForCat() {
		}

		public int CalculateSortingOrderFromCoordinate(Vector2 position)
		{
			// Y is weighted ten times x so depth comes mainly from the vertical position;
			// coordinates are truncated after scaling.
			return -1 * (int)(position.y * 1000) - (int)(position.x * 100);
		}

		//Caution: call this only after the instance is loaded, need to setup another way of initializing skin name
		protected virtual string FindInitialSkinName() {
			// The skin is named after the item ID, so the skeleton data must contain a skin with
			// that name.
			return Instance.ItemID;
		}

		public void HandleFurnitureModeSet(bool set) {
		}
	}
}
