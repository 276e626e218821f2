/*
 * Furniture behaviour for items that also carry a Spine skeleton animator. Its Factory adds an
 * animator component chosen by item ID, binds the instance, then sets up the animator with the
 * resource and furniture managers and stores it. Loading sets only the sprite, hitbox and
 * navigation, skipping the base shadow and layer branches, and Start hides the shadow after the
 * base start. While dragging, the skeleton is hidden and the animator's still foreground renderer
 * is shown; they swap back on drop.
 */
using CatCafe.Animators;
using CatCafe.AI;
using CatCafe.Data;
using CatCafe.Instances;
using CatCafe.Managers;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace CatCafe.Behaviours {
	public class InteractiveFurnitureBehaviour : FurnitureBehaviour {
		/// <summary>
		/// Set by Factory.Create after InitializeWithInstance; both drag handlers read it.
		/// </summary>
		public InteractiveFurnitureAnimatorBase InteractiveFurnitureAnimator;
		
		/**
		 * Private Services
		 */
		private ResourceManager _resourceManager;

		protected override void Start() {
			base.Start();
			SetShadowVisible(false);
		}
		
		public override void LoadResource() {
			var furnitureData = (FurnitureItemData)ItemInstance.Data;
			((FurnitureAnimator)AI.Animator).SetFurnitureSprite(furnitureData);
			
			GenerateHitbox();
			RefreshNavigationStatusForLoadedFurniture();
		}
		
		public override void GenerateHitbox()
		{
			var furnitureData = (FurnitureItemData)ItemInstance.Data;
			Vector2 renderSize = AI.Animator.GetRendererSize();
			var collider = GetComponent<BoxCollider2D>();
			
			int gridX = furnitureData.GridSizeX;
			int gridY = furnitureData.GridSizeY;
			
			//Setup hitbox information
			NavigationObstacle.SetupHitboxInfo(gridX, gridY);
			
			//Update collider accordingly
			collider.size = NavigationObstacle.GetHitboxSize();
			var hitboxSize = collider.size;

			//Pad the bottom of the animator so it matches the centered hightbox but still looks aligned
			var targetGridBounds = _navigationManager.GetCellSize();
			var half = renderSize.y / 2.0f;
			
			_rendererOffset = new Vector2(0f, (half - (hitboxSize.y / 2.0f)) + (targetGridBounds / 4.0f));
			AI.Animator.SetAnimatorOffset(_rendererOffset);
		}
		
		public override void OnBeginDrag(PointerEventData data)
		{
			base.OnBeginDrag(data);
			
			// This runs whether or not the base claimed the drag, so the skeleton is hidden even
			// at the start of a camera pan.
			InteractiveFurnitureAnimator.SkeletonAnimation.gameObject.SetActive(false);
			
			//Enables foreground during dragging
			InteractiveFurnitureAnimator.BasicFurnitureAnimator.ForegroundRenderer.enabled = true;
		}
		
		public override void OnEndDrag(PointerEventData data)
		{
			base.OnEndDrag(data);
			// Runs after every drag end, pans included, bringing the skeleton back and hiding the
			// foreground.
			InteractiveFurnitureAnimator.SkeletonAnimation.gameObject.SetActive(true);
			InteractiveFurnitureAnimator.BasicFurnitureAnimator.ForegroundRenderer.enabled = false;
		}
		
		public class Factory : Zenject.Factory<InteractiveFurnitureBehaviour> {
			/**
			 * Private Services
			 */
			private ResourceManager _resourceManager;
			private FurnitureManager _furnitureManager;
			
			//Injects Dependencies
			[Inject]
			private void Initialize(ResourceManager resourceManager, FurnitureManager furnitureManager) {
				_resourceManager = resourceManager;
				_furnitureManager = furnitureManager;
			}
			
			public InteractiveFurnitureBehaviour Create(FurnitureInstance instance) {
				// The animator component is added before InitializeWithInstance, and its Setup
				// runs after it, once the instance is linked.
				InteractiveFurnitureBehaviour furniture = base.Create();
				InteractiveFurnitureAnimatorBase animator = CreateInteractiveFurnitureAnimator(furniture, instance);
				furniture.InitializeWithInstance(instance);
				
				animator.Setup(instance, _resourceManager, _furnitureManager);
				furniture.InteractiveFurnitureAnimator = animator;
				
				return furniture;
			}
			
			private InteractiveFurnitureAnimatorBase CreateInteractiveFurnitureAnimator(MonoBehaviour behaviour, FurnitureInstance instance) {
				// These item IDs map to dedicated animators; any other ID gets the base animator,
				// whose cat interaction just waits until it is stopped.
				switch (instance.ItemID) {
					case "FURN_122":
						return behaviour.gameObject.AddComponent<InteractiveTV>();
					case "FURN_123":
						return behaviour.gameObject.AddComponent<InteractiveBox>();
					case "FURN_124":
						return behaviour.gameObject.AddComponent<InteractiveButterfly>();
					default:
						return behaviour.gameObject.AddComponent<InteractiveFurnitureAnimatorBase>();
				}
			}
		}
	}
}
