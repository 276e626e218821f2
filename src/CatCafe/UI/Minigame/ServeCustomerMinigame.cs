	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;
	using DG.Tweening;
	using Spine.Unity;
	using Spine.Unity.Modules.AttachmentTools;
	using CatCafe.Animators;

	namespace CatCafe.UI.Minigame
	{
		public abstract class ServeCustomerMinigame : MinigameBase
		{
			public MGOrder CustomerOrderCard;

			// All our SERVE CUSTOMER card draggables for this minigame.
			protected ServeCustomerMGDraggable[] _draggables;

			// Customer's dummy in the Minigame Camera
			protected SkeletonAnimation _dummyCustomer;

			// RawImage in our Canvas that will be receiving the RenderTexture from our Dummy Camera.
			protected RawImage _rawImage;

			// Reference to our Dummy Camera.
			protected Camera _cam;

			// RenderTexture used where to store information from our Camera to use it on a Raw Image.
			protected RenderTexture rt;

			////////// IMAGES AND LOCATION FOR THE SERVE CUSTOMER ORDER CARD
			protected Image _targetDragItem;

			// The card below the Serve Customer Order Card where we will drag the cards up to.
			protected Image _guidanceArrow;

			// Feedback with a large X.
			protected Image _incorrectFeedback;

			protected IEnumerator WaitToShowCustomer()
			{
				yield return new WaitForSeconds(0.2f);
				_dummyCustomer.gameObject.SetActive(true);
			}

			public virtual void OrderReadyToDeliver()
			{
				_guidanceArrow.gameObject.SetActive(true);
				
				_minigameContainer.SetTitleTextActive(false);
				
				// CHANGE THE CARD FROM ORDER TO SERVED
				CustomerOrderCard.AnimateOut();
			}

			public virtual void ServeCustomer()
			{
				_targetDragItem.gameObject.SetActive(false);
				// The tween animates this local copy of alpha; OnUpdate writes it back, fading the
				// arrow to 0 over 0.5 seconds.
				float index = _guidanceArrow.color.a;

				DOTween.To(()=> index, x=> index = x, 0, 0.5f).OnUpdate( () => {
					_guidanceArrow.color = new Color(_guidanceArrow.color.r, _guidanceArrow.color.g, _guidanceArrow.color.b, index);
				});
			}

			protected void AssignRenderTextureToCameraAndRawImage()
			{
				// 512 by 512 with a 16-bit depth buffer; the dummy camera draws into it and the
				// RawImage shows the result.
				rt = new RenderTexture(512, 512, 16, RenderTextureFormat.ARGB32);
				rt.Create();

				_cam.targetTexture = rt;
				_rawImage.texture = rt;
			}

			protected void AssignCustomersSkinToRenderTextureSkin()
			{
				// A cloned skin gives the dummy the live customer's look without sharing the skin
				// object with it.
				var skin = (Customer.Animator as CustomerAnimator).SkeletonAnimation.skeleton.GetClonedSkin("customersSkin", true, true, true);
            	_dummyCustomer.skeleton.SetSkin(skin);
            	_dummyCustomer.skeleton.SetSlotsToSetupPose();
            	// Update(0) applies the new skin right away, before the first animation frame.
            	_dummyCustomer.Update(0);
			}

			public void FireIncorrectIngredientFeedback()
			{
				Sequence mySequence = DG.Tweening.DOTween.Sequence();

				_incorrectFeedback.gameObject.SetActive(true);
				// Kills running fades so a quick second wrong move restarts the X from the
				// beginning.
				_incorrectFeedback.DOKill(false);
				mySequence.Append(_incorrectFeedback.DOFade(1f, 0.2f));
				mySequence.AppendInterval(0.5f);
				mySequence.Append(_incorrectFeedback.DOFade (0, 0.2f));
				mySequence.OnComplete(() => {
					_incorrectFeedback.gameObject.SetActive (false);
				});
			}

			public override void BeginMinigame()
			{
				base.BeginMinigame ();

				// Start the Minigame Card Animation
				foreach(ServeCustomerMGDraggable dragItems in _draggables)
				{
					dragItems.BeginMinigame();
				}
				
				// Takes the first drop target under this object, such as the Blender, as the one
				// to start.
				var defaultDrop = gameObject.GetComponentInChildren<IServeCustomerDropTarget>();
				defaultDrop.BeginMinigame();
				
				CustomerOrderCard.AnimateIn();
			}

			public virtual void MakeOrderDecision()
			{
			}

			protected virtual IEnumerator Start()
			{
				yield break;
			}

			protected virtual void SpecifyIngredientsNeeded()
			{
			}
		}
	}
