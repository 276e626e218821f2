/*
 * Routes tracked events to analytics, statistic counters and goal handling. SetupEventLists fills
 * the analytics and statistics lists from the tracked-event database by their flags, while goal
 * events are added and removed at runtime. SendEvent checks each list independently, so one event
 * can reach all three destinations, or none if it is in no list.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using CatCafe.Behaviours;
using CatCafe.Data;
using CatCafe.Enums;

namespace CatCafe.Managers
{
	public class StatisticsManager
	{
		#region Fields

		WorldManager _worldManager;
		DataManager _dataManager;
		AnalyticsManager _analyticsManager;
		GoalManager _goalManager;


		private IList<TrackedEvent> _analyticsEvents = new List<TrackedEvent>();
		private IList<TrackedEvent> _goalEvents = new List<TrackedEvent>();
		private IList<TrackedEvent> _statisticsEvents = new List<TrackedEvent>();

		#endregion

		#region IBindable methods

		[Inject]
		void Initialize(WorldManager worldManager, DataManager dataManager, AnalyticsManager analyticsManager, GoalManager goalManager)
		{
			_worldManager = worldManager;
			_dataManager = dataManager;
			_analyticsManager = analyticsManager;
			_goalManager = goalManager;
		}

		#endregion

		public void SetupEventLists()
		{
			// Must run before SendEvent can forward anything; a second call adds duplicates, which
			// do not double sends since only Contains is checked.
			foreach (TrackedEventData data in _dataManager.TrackedEventDB.Items)
			{
				if (data.Analytics) _analyticsEvents.Add(data.TrackedEvent);
				if (data.Stats) _statisticsEvents.Add(data.TrackedEvent);
			}
		}

		/// <summary>
		/// The data dictionary may be null and is passed through unchanged to analytics and goals.
		/// </summary>
		public void SendEvent(TrackedEvent trackedEvent, Dictionary<string, string> data = null )
		{
			if(_analyticsEvents.Contains(trackedEvent)) SendAnalytic(trackedEvent, data);
			if(_statisticsEvents.Contains(trackedEvent)) TrackStatistic(trackedEvent);
			if(_goalEvents.Contains(trackedEvent))
			{
				// Every event sent on for goal handling is also written to the Unity log.
				Debug.Log(trackedEvent);
			    ManageGoals(trackedEvent, data);
			}

		}

		public void AddTrackedEventToGoalTracking(TrackedEvent trackedEvent)
		{
			// Duplicates are allowed, and Remove drops one copy at a time, so an event added twice
			// needs two removals to stop goal handling.
			_goalEvents.Add(trackedEvent);
		}

		public void RemoveTrackedEventToGoalTracking(TrackedEvent trackedEvent)
		{
			_goalEvents.Remove(trackedEvent);
		}

		void SendAnalytic(TrackedEvent trackedEvent, Dictionary<string, string> data)
		{
			_analyticsManager.LogAnalytic(trackedEvent, data);
		}

		void TrackStatistic(TrackedEvent trackedEvent)
		{
			_worldManager.IncrementEvent(trackedEvent);
		}

		void ManageGoals(TrackedEvent trackedEvent, Dictionary<string, string> data)
		{
			_goalManager.ManageGoals(trackedEvent, data);
		}
	}
}
