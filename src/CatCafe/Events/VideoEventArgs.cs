/*
 * Reports a video's VideoResult and whether a reward should be given, which defaults to false.
 */
using System;
using CatCafe.Enums;

namespace CatCafe.Events
{
	public class VideoEventArgs : EventArgs
	{
		public VideoEventArgs(VideoResult result, bool shouldGiveReward = false)
		{
			Result = result;
			ShouldGiveReward = shouldGiveReward;
		}

		public VideoResult Result { get; private set; }

		public bool ShouldGiveReward { get; private set; }
	}
}
