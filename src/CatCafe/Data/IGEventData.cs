/*
 * Serializable event definition whose start time and colours arrive as proxy fields and are
 * converted after deserialization. EventStartTimeProxy becomes EventStartTime via TimeManager. The
 * two colour strings are parsed as HTML colours, falling back to defaults when the result is fully
 * transparent black. Six tier targets and rewards are exposed as lists, and the end time is the
 * start plus EventDuration seconds.
 */
using System;
using System.Collections.Generic;
using CatCafe.Enums;
using CatCafe.Managers;
using UnityEngine;

namespace CatCafe.Data
{
	[Serializable]
	public class IGEventData : ItemData, ISerializationCallbackReceiver
	{
        public string EventTitle;
        public string EventSubtitle;
        public string EventDescription;
        public string EventImagePath;
        public IGEventType EventType;

		[NonSerialized]
        public DateTime EventStartTime;
        
        public long EventStartTimeProxy;
        public long EventDuration;
        public int TargetEventCurrencyQuantity;
        public string ReplacementReward;
		public string SecondaryReplacementReward;
		public string EventNameLocalizationKey;
		public string EventCurrencyName;
		public int Tier1Target;
		public int Tier2Target;
		public int Tier3Target;
		public int Tier4Target;
		public int Tier5Target;
		public int Tier6Target;
		public string Tier1Reward;
		public string Tier2Reward;
		public string Tier3Reward;
		public string Tier4Reward;
		public string Tier5Reward;
		public string Tier6Reward;
		
		public float EventCurrencyEarnRateModifier;

		private Color _defaultPrimaryColour = new Color(125, 125, 74);
		private Color _defaultSecondaryColour = new Color(175, 175, 107);
		private Color _doNotAcceptColour = new Color(0, 0, 0, 0);
		public Color PrimaryColour;
		public Color SecondaryColour;
		public string PrimaryColourProxy;
		public string SecondaryColourProxy;

        /// <summary>
        /// Each get builds a new six-element list, so changing it doesn't touch the tier fields;
        /// index 0 is Tier1.
        /// </summary>
        public List<int> TierTargets
        {
            get
            {
				return new List<int>(new int[] {Tier1Target, Tier2Target, Tier3Target, Tier4Target, Tier5Target, Tier6Target});
            }
        }
        public List<string> TierRewards
        {
            get
            {
				return new List<string>(new string[] {Tier1Reward, Tier2Reward, Tier3Reward, Tier4Reward, Tier5Reward, Tier6Reward});
            }
        }

        public void OnAfterDeserialize()
        {
            EventStartTime = TimeManager.GetDateTimeFromUnixTimestamp(EventStartTimeProxy);

			// The parse result is ignored. Unity leaves the out value clear on failure, so an
			// unparsable string and an explicit "#00000000" both get the default.
			ColorUtility.TryParseHtmlString(PrimaryColourProxy, out PrimaryColour);
			PrimaryColour = PrimaryColour == _doNotAcceptColour ? _defaultPrimaryColour : PrimaryColour;
			ColorUtility.TryParseHtmlString(SecondaryColourProxy, out SecondaryColour);
			SecondaryColour = SecondaryColour == _doNotAcceptColour ? _defaultSecondaryColour : SecondaryColour;
		}

        /// <summary>
        /// Writes nothing back, so runtime changes to EventStartTime or the colours don't reach the
        /// serialized proxy fields.
        /// </summary>
        public void OnBeforeSerialize()
        {
        }

        public DateTime GetEventEndTime()
        {
            // Example: a 12:00 start with EventDuration 7200 ends at 14:00; before
            // OnAfterDeserialize, EventStartTime is DateTime's default.
            var endDateTime = EventStartTime.AddSeconds(EventDuration);
            return endDateTime;
        }
	}
} // namespace CatCafe.Data
