/*
 * Links a running interaction to one customer and to the managers it needs, and holds the flags
 * and timestamps for concluding and suspending it. The manager, AI and customer references are
 * protected fields, so Unity does not save them. A loaded instance has none of them until
 * SetManagersAndObjects runs; CustomerID is saved and still names the customer. Suspension is only
 * requested through InteractionShouldSuspend; InteractionIsSuspended is a separate flag.
 */
using System;
using CatCafe.AI;
using CatCafe.Animators;
using CatCafe.Behaviours;
using CatCafe.Managers;
using UnityEngine;

namespace CatCafe.Instances
{
	[Serializable]
	public class InteractionInstance : ItemInstance
	{
		public string CustomerID;

		public bool InteractionHasConcluded;

		public bool InteractionShouldConclude;

		public bool InteractionIsSuspended;

		public bool InteractionShouldSuspend;

		[NonSerialized]
		public DateTime InteractionStartTime;

		public long InteractionStartTimeProxy;

		[NonSerialized]
		public DateTime SuspendStartTime;

		public long SuspendStartTimeProxy;

		[NonSerialized]
		public DateTime ResumeTime;

		public long ResumeTimeProxy;

		[NonSerialized]
		public TimeSpan InteractionSuspendDuration;

		public double InteractionSuspendDurationProxy;

		protected CustomerInstance _customerInstance;

		protected CustomerAnimator _customerAnimator;

		protected CustomerBehaviour _customerBehaviour;

		protected CustomerAI _customerAI;

		protected InteractionManager _interactionManager;

		protected FurnitureManager _furnitureManager;

		protected TimeManager _timeManager;

		protected DataManager _dataManager;

		protected WorldBounds _worldBounds;

		protected NavigationManager _navigationManager;

		public InteractionInstance()
		{
		}

		public InteractionInstance(InteractionManager interactionManager, NavigationManager navigationManager, TimeManager timeManager, FurnitureManager furnitureManager, DataManager dataManager, WorldBounds worldBounds, CustomerInstance customer)
		{
			// This call must come before the time read below, which goes through the _timeManager
			// it assigns.
			SetManagersAndObjects(customer, interactionManager, navigationManager, timeManager, furnitureManager, dataManager, worldBounds);
			InteractionHasConcluded = false;
			InteractionStartTime = _timeManager.GetTime();
		}

		/// <summary>
		/// The customer's Behaviour.AI must be a CustomerAI, or the casts throw
		/// InvalidCastException. The method registers this interaction on that AI and takes the
		/// animator and behaviour from the AI, not from the customer.
		/// </summary>
		public void SetManagersAndObjects(CustomerInstance customerInstance, InteractionManager interactionManager, NavigationManager navigationManager, TimeManager timeManager, FurnitureManager furnitureManager, DataManager dataManager, WorldBounds worldBounds)
		{
			_customerInstance = customerInstance;
			CustomerID = customerInstance.InstanceID;
			_interactionManager = interactionManager;
			_navigationManager = navigationManager;
			_timeManager = timeManager;
			_furnitureManager = furnitureManager;
			_dataManager = dataManager;
			_worldBounds = worldBounds;
			_customerAI = (CustomerAI)_customerInstance.Behaviour.AI;
			_customerAI.InteractionInstance = this;
			_customerAnimator = (CustomerAnimator)_customerAI.Animator;
			_customerBehaviour = (CustomerBehaviour)_customerAI.Behaviour;
		}

		public void SuspendInteraction()
		{
			// Only requests suspension; this method does not set InteractionIsSuspended.
			InteractionShouldSuspend = true;
		}

		public Vector2 GetInteractionLocation()
		{
			// The Vector3 position converts implicitly to Vector2, which drops z.
			return _customerBehaviour.transform.position;
		}

		public Transform GetCustomerTransform()
		{
			return _customerBehaviour.transform;
		}

		public CustomerInstance GetCustomerInstance()
		{
			return _customerInstance;
		}
	}
}
