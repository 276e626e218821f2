/*
 * Per-customer saved state: arrival and pairing flags, desired level and traits, payment flags and
 * session timings. The DateTime and TimeSpan fields are marked NonSerialized, so the serialization
 * hooks let the base class save the position first and then copy each timing into a proxy field
 * and back. Any new timing field needs its own proxy and a line in both hooks.
 */
using System;
using CatCafe.Behaviours;
using CatCafe.Data;
using CatCafe.Enums;
using UnityEngine;

namespace CatCafe.Instances
{
	[Serializable]
	public class CustomerInstance : ItemInstance
	{
		public RandomCustomerInstance RandomCustomerInstance;

		[NonSerialized]
		public CatInstance PairedCatInstance;

		public bool HasRandomInstanceGenerated;

		public bool Arrived;

		public bool HasPaired;

		public bool Paid;

		public bool PaidBonus;

		public int DesiredLevel;

		public CatTrait[] DesiredTraits;

		[NonSerialized]
		public DateTime ArriveTime;

		[NonSerialized]
		public DateTime SessionStartTime;

		[NonSerialized]
		public DateTime CurrentInteractionStartTime;

		[NonSerialized]
		public TimeSpan TotalInteractionTime;

		[NonSerialized]
		public TimeSpan NextInteractionTarget;

		[NonSerialized]
		public TimeSpan TotalSessionTargetTime;

		[NonSerialized]
		public TimeSpan MaxWaitTime;

		/// <summary>
		/// DateTime proxies use ToBinary, which keeps the Kind, so local and UTC times round-trip.
		/// </summary>
		public long ArriveTimeProxy;

		public long SessionStartTimeProxy;

		public long CurrentInteractionStartTimeProxy;

		/// <summary>
		/// TimeSpan proxies hold total seconds; for example, a 90 s MaxWaitTime is saved as 90.0.
		/// </summary>
		public double TotalInteractionTimeProxy;

		public double NextInteractionTargetProxy;

		public double TotalSessionTargetTimeProxy;

		public double MaxWaitTimeProxy;

		/// <summary>
		/// True for VIPCustomerInstance and any type derived from it.
		/// </summary>
		public bool IsVIPInstance => this is VIPCustomerInstance;

		public override void OnBeforeSerialize()
		{
			base.OnBeforeSerialize();
			ArriveTimeProxy = ArriveTime.ToBinary();
			SessionStartTimeProxy = SessionStartTime.ToBinary();
			CurrentInteractionStartTimeProxy = CurrentInteractionStartTime.ToBinary();
			TotalInteractionTimeProxy = TotalInteractionTime.TotalSeconds;
			NextInteractionTargetProxy = NextInteractionTarget.TotalSeconds;
			TotalSessionTargetTimeProxy = TotalSessionTargetTime.TotalSeconds;
			MaxWaitTimeProxy = MaxWaitTime.TotalSeconds;
		}

		public override void OnAfterDeserialize()
		{
			base.OnAfterDeserialize();
			ArriveTime = DateTime.FromBinary(ArriveTimeProxy);
			SessionStartTime = DateTime.FromBinary(SessionStartTimeProxy);
			CurrentInteractionStartTime = DateTime.FromBinary(CurrentInteractionStartTimeProxy);
			TotalInteractionTime = TimeSpan.FromSeconds(TotalInteractionTimeProxy);
			NextInteractionTarget = TimeSpan.FromSeconds(NextInteractionTargetProxy);
			TotalSessionTargetTime = TimeSpan.FromSeconds(TotalSessionTargetTimeProxy);
			MaxWaitTime = TimeSpan.FromSeconds(MaxWaitTimeProxy);
		}

		/// <summary>
		/// Ascending by DesiredLevel in the Comparison&lt;T&gt; shape used by List.Sort.
		/// </summary>
		public static int CompareDesiredLevel(CustomerInstance a, CustomerInstance b)
		{
			if (a.DesiredLevel > b.DesiredLevel)
			{
				return 1;
			}
			if (a.DesiredLevel < b.DesiredLevel)
			{
				return -1;
			}
			return 0;
		}
	}
}
