/*
 * Serializable row that maps a TrackedEvent to an event name, with flags to send it to stats,
 * analytics, or both.
 */
using CatCafe.Enums;
using UnityEngine;

namespace CatCafe.Data
{
	[System.Serializable]
	public class TrackedEventData : ItemData
	{
		public TrackedEvent TrackedEvent;

		public string EventName;

		public bool Stats;

		public bool Analytics;
	}
}
