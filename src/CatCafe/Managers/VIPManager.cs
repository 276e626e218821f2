/*
 * Decides when the next customer should be a VIP and looks up VIP customer details by ID. Once the
 * game starts, the next arrival time is the last recorded VIP arrival plus eight hours, and Tick
 * raises NextCustomerShouldBeVIP once that time is reached. QueueVIPArrival sets the flag directly
 * with a chosen VIP, and VIPCustomerHasArrived clears both, records the arrival time and schedules
 * the next one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using CatCafe.Behaviours;
using CatCafe.Data;
using CatCafe.Instances;
using CatCafe.Enums;
using CatCafe.Interfaces;

namespace CatCafe.Managers
{
	public class VIPManager : ITickable, IGameStartable
	{
		#region Fields

		WorldManager _worldManager;
		TimeManager _timeManager;
		StartableManager _startableManager;
		DataManager _dataManager;

		/// <summary>
		/// Holds DateTime's default value until GameStarted runs, so any Tick before then sees the
		/// time as passed and raises the flag.
		/// </summary>
		DateTime NextVIPArrivalTime;
		const int HOURS_BETWEEN_VIPS = 8;
		public bool NextCustomerShouldBeVIP;
		public VIPCustomerData PendingVIP;
		public const bool VIPsEnabled = true;

		#endregion

		#region ITickable methods

		public void Tick()
		{
			// With a last arrival at 10:00 the next is due at 18:00; from 18:00 on the difference
			// is zero or less and the flag is raised.
			if (
				NextVIPArrivalTime - _timeManager.GetTime() <= TimeSpan.Zero
				&& !NextCustomerShouldBeVIP
			) NextCustomerShouldBeVIP = true;
		}

		#endregion

		#region IBindable methods

		[Inject]
		void Initialize(WorldManager worldManager, TimeManager timeManager, StartableManager startableManager, DataManager dataManager)
		{
			_worldManager = worldManager;
			_timeManager = timeManager;
			_startableManager = startableManager;
			_dataManager = dataManager;

			// Registers with the startable manager; GameStarted is what first sets
			// NextVIPArrivalTime.
			_startableManager.RegisterForStartup(this);
		}

		#endregion

		#region Custom methods

		public void VIPCustomerHasArrived()
		{
			NextCustomerShouldBeVIP = false;
			PendingVIP = null;
			// The arrival time must be stored in the world manager first, because
			// CalculateNextVIPArrivalTime reads it back from there.
			_worldManager.SetLastVIPArrivalTime(_timeManager.GetTime());
			CalculateNextVIPArrivalTime();
		}

		public void QueueVIPArrival(VIPCustomerData vipCustomerInstance)
		{
			NextCustomerShouldBeVIP = true;
			// Does not change NextVIPArrivalTime, so the eight-hour schedule resumes only after
			// VIPCustomerHasArrived.
			PendingVIP = vipCustomerInstance;
		}

		void CalculateNextVIPArrivalTime()
		{
			NextVIPArrivalTime = _worldManager.GetLastVIPArrivalTime() + TimeSpan.FromHours(HOURS_BETWEEN_VIPS);
		}

		#endregion

		public void GameStarted()
		{
			CalculateNextVIPArrivalTime();
		}

		public string[] GetParagraphsForVIPCustomer(string customerID)
		{
			VIPCustomerData customerData = _dataManager.VIPCustomerDB.GetByID(customerID);

			// The four descriptions come back in fixed order; each getter here looks up the record
			// again by ID.
			return new string[]
			{
				customerData.Description1,
				customerData.Description2,
				customerData.Description3,
				customerData.Description4
			};
		}

	    public List<CustomerComponentInstance> GetPartsForVIPCustomer(string customerID)
	    {
	        var customerData = _dataManager.VIPCustomerDB.GetByID(customerID);

	        return customerData.Parts;
	    }
    

		public string GetNameForVIPCustomer(string customerID)
		{
			VIPCustomerData customerData = _dataManager.VIPCustomerDB.GetByID(customerID);
			return customerData.Name;
		}

		public int GetAgeForVIPCustomer(string customerID)
		{
			VIPCustomerData customerData = _dataManager.VIPCustomerDB.GetByID(customerID);
			return customerData.Age;
		}

		public CatTrait[] GetDesiredTraitsForVIPCustomer(string customerID)
		{
			VIPCustomerData customerData = _dataManager.VIPCustomerDB.GetByID(customerID);
			// Traits come back in order 1 to 4, matching how trait icons are filled by index.
			return new []
			{
				customerData.DesiredTrait1,
				customerData.DesiredTrait2,
				customerData.DesiredTrait3,
				customerData.DesiredTrait4
			};
		}

		public bool GetIsMaleForVIPCustomer(string customerID)
		{
			VIPCustomerData customerData = _dataManager.VIPCustomerDB.GetByID(customerID);
			return customerData.IsMale;
		}

		public string GetOccupationForVIPCustomer(string customerID)
		{
			VIPCustomerData customerData = _dataManager.VIPCustomerDB.GetByID(customerID);
			return customerData.OccupationID;
		}
	}
}
