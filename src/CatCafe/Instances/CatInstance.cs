/*
 * Per-cat saved state: level, heart counters and the pinned and excess flags. MatchTime is marked
 * NonSerialized, so the serialization hooks carry it through MatchTimeProxy as a ToBinary long.
 * IncrementTotalHeartsEarned raises both the lifetime and per-level counters, while
 * UpdateHeartsForLevel overwrites only the per-level one.
 */
using System;
using CatCafe.Data;

namespace CatCafe.Instances
{
	[Serializable]
	public class CatInstance : ItemInstance
	{
		public long _totalHeartsEarned;

		public long _heartsForLevel;

		public int Level = 1;

		public bool IsExcessCat;

		public bool IsPinned;

		[NonSerialized]
		public DateTime MatchTime;

		public long MatchTimeProxy;

		public long TotalHeartsEarned
		{
			get
			{
				return _totalHeartsEarned;
			}
			private set
			{
				_totalHeartsEarned = value;
			}
		}

		public long HeartsForLevel
		{
			get
			{
				return _heartsForLevel;
			}
			private set
			{
				_heartsForLevel = value;
			}
		}

		public CatInstance()
		{
		}

		public CatInstance(CatItemData catItemData)
			: base(catItemData)
		{
		}

		public override void OnBeforeSerialize()
		{
			base.OnBeforeSerialize();
			MatchTimeProxy = MatchTime.ToBinary();
		}

		public override void OnAfterDeserialize()
		{
			base.OnAfterDeserialize();
			MatchTime = DateTime.FromBinary(MatchTimeProxy);
		}

		public void IncrementTotalHeartsEarned(long increment)
		{
			TotalHeartsEarned += increment;
			HeartsForLevel += increment;
		}

		public void UpdateHeartsForLevel(long newValue)
		{
			HeartsForLevel = newValue;
		}

		/// <summary>
		/// Orders cats by ascending Level and returns 1, -1 or 0, the shape List.Sort expects from
		/// a Comparison&lt;T&gt;.
		/// </summary>
		public static int CompareLevel(CatInstance a, CatInstance b)
		{
			if (a.Level > b.Level)
			{
				return 1;
			}
			if (a.Level < b.Level)
			{
				return -1;
			}
			return 0;
		}
	}
}
