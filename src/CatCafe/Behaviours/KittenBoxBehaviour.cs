/*
 * Drives the kitten-box item through its stages. PlayArriveSequence slides the box in from the
 * left. When it arrives, it waits until every customer's AI reports ready and then notifies the
 * kitten event manager. PlayStartKittenEventSequence opens the box and spawns kittens, and
 * PlayEndKittenEventSequence or PlayLeaveSequence slides it back out, where arrival destroys the
 * object. The stage is stored in the KittenBoxInstance, so Start can restore the matching open or
 * closed animation for a box loaded mid-event. The nested Factory wires the instance, behaviour,
 * AI and animator together, and the casts here assume it built this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using CatCafe.Enums;
using CatCafe.Interfaces;
using CatCafe.Instances;
using CatCafe.AI;
using CatCafe.Managers;
using CatCafe.Data;
using CatCafe.Animators;

namespace CatCafe.Behaviours
{
	public class KittenBoxBehaviour : BehaviourBase
    {
		#region Dependency Injection

		KittenBehaviour.Factory _kittenBehaviourFactory;
		WorldManager _worldManager;
		NavigationManager _navigationManager;
		KittenEventManager _kittenEventManager;

		[Inject]
		void Initialise(KittenBehaviour.Factory kittenFactory, WorldManager worldManager, NavigationManager navigationManager, KittenEventManager kittenEventManager)
		{
			_kittenBehaviourFactory = kittenFactory;
			_worldManager = worldManager;
			_navigationManager = navigationManager;
			_kittenEventManager = kittenEventManager;
		}

		#endregion

		/// <summary>
		/// Subscribes the stage-dependent arrival handler and sets the run speed used by both slide
		/// moves to 5.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			OnDestinationReached += HandleReachedDestination;
			MovementTypesToSpeeds[MovementType.Run] = 5f;
		}

		protected override void Start()
		{
			base.Start();
			var kittenBox = ItemInstance as KittenBoxInstance;
			// Boxes that are entering or leaving show the closed animation, and the two middle
			// stages show it open.
			switch (kittenBox.KittenBoxState)
			{
				case KittenBoxState.TransitionIn:
					((KittenBoxAI)AI).PlayCloseBoxAnimation();
					break;
				case KittenBoxState.KittenModeInProgress:
					((KittenBoxAI)AI).PlayOpenBoxAnimation();
					break;
				case KittenBoxState.WaitingForKittens:
					((KittenBoxAI)AI).PlayOpenBoxAnimation();
					break;
				case KittenBoxState.TransitionOut:
					((KittenBoxAI)AI).PlayCloseBoxAnimation();
					break;
			}
		}

		/// <summary>
		/// Only two stages act on arrival: TransitionIn starts the readiness wait and TransitionOut
		/// removes the box, while arrivals in the middle stages are ignored.
		/// </summary>
		void HandleReachedDestination()
		{
			var kittenBoxInstance = ItemInstance as KittenBoxInstance;
			switch (kittenBoxInstance.KittenBoxState)
			{
				case KittenBoxState.TransitionIn:
					StartCoroutine(WaitForCustomersReady());
					break;
				case KittenBoxState.KittenModeInProgress:
					break;
				case KittenBoxState.WaitingForKittens:
					break;
				case KittenBoxState.TransitionOut:
					DestroySelf();
					break;
			}
		}

		// This gets called after the box has reached the destination
		IEnumerator WaitForCustomersReady()
		{
			// The customer list is taken once, so customers who arrive during the wait are not
			// checked; with no customers the loop finishes after one frame.
			var allCustomers = _worldManager.GetAllCustomersInWorld();
			var allCustomersReady = false;
			while (!allCustomersReady)
			{
				allCustomersReady = true;
				foreach (var customer in allCustomers)
				{
					var customerAI = (CustomerAI)customer.Behaviour.AI;
					if (!customerAI.ReadyForKittenMode)
					{
						allCustomersReady = false;
					}
				}

				// Rechecks once per frame until a full pass finds every customer ready.
				yield return 0;
			}
			_kittenEventManager.BehaviourReady();
		}

		public void PlayArriveSequence()
		{
// Get box position, move right
			((KittenBoxInstance)ItemInstance).KittenBoxState = KittenBoxState.TransitionIn;
			// With SlideOffset (-10, 0), a target of (3, 1) puts the start at (-7, 1), so the box
			// runs 10 units rightward into place.
			KittenBoxTargetLocation = _navigationManager.FindRandomPointInWorldArea();
			Vector2 startLocation = KittenBoxTargetLocation + SlideOffset;
			transform.position = startLocation;
			BeginMoveToPoint(KittenBoxTargetLocation, MovementType.Run, forceMove:true, moveSpeedModifier:1);
		}

		public void PlayStartKittenEventSequence()
		{
// Start Looping Animation, Spawn Kittens.
			((KittenBoxInstance)ItemInstance).KittenBoxState = KittenBoxState.KittenModeInProgress;
			((KittenBoxAI)AI).PlayOpenBoxAnimation();
			
			// Spawns one kitten per NumberOfKittens, all placed at the box's current position;
			// zero or less spawns none.
			for (var i = 0; i < ((KittenBoxInstance)ItemInstance).NumberOfKittens; i++)
			{
				var kittenInstance = new KittenInstance();
				kittenInstance.IsInWorld = true;
				var kitten = _kittenBehaviourFactory.Create(kittenInstance);
				kitten.transform.position = transform.position;
			}
		}

		public void PlayEndKittenEventSequence()
		{
			((KittenBoxInstance)ItemInstance).KittenBoxState = KittenBoxState.WaitingForKittens;
			PlayLeaveSequence();
		}

		public void PlayLeaveSequence()
		{
// Play pack up sequence & leave
			((KittenBoxInstance)ItemInstance).KittenBoxState = KittenBoxState.TransitionOut;
			((KittenBoxAI)AI).PlayCloseBoxAnimation();
			// Moves 10 units left of wherever the box is now; reaching that point destroys the box
			// through HandleReachedDestination.
			Vector2 endLocation = (Vector2)transform.position + SlideOffset;
			BeginMoveToPoint(endLocation, MovementType.Run, forceMove:true, moveSpeedModifier:1);
		}

		public void DestroySelf()
		{
			Destroy(gameObject);
		}

		#region Factory

		public class Factory : Factory<KittenBoxBehaviour>
		{
			[Inject]
			void Initialise()
			{}

			public KittenBoxBehaviour Create(KittenBoxInstance kittenBoxInstance)
			{
				// ItemInstance and AI are assigned right after creation because Start and the
				// arrival handler cast both, so they must be set before those run.
				var ob = Create();
				ob.ItemInstance = kittenBoxInstance;
				kittenBoxInstance.SetBehaviour(ob);
				ob.AI = new KittenBoxAI();
				var anim = ob.GetComponentInChildren<KittenBoxAnimator>();
				ob.AI.Animator = anim;
				return ob;
			}
		}

		#endregion

		public Vector2 KittenBoxTargetLocation;
		public readonly Vector2 SlideOffset = new Vector2(-10f, 0f);

    }
}
