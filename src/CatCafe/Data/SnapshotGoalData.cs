/*
 * Serializable snapshot goal definition: the range of counts it requires, its objective type and
 * interaction state, and whether a specific target should be generated.
 */
using CatCafe.Enums;
using UnityEngine;

namespace CatCafe.Data
{
	[System.Serializable]
	public class SnapshotGoalData : ItemData
	{
		public int RequiredCountMin;

		public int RequiredCountMax;

		public SnapshotObjectiveType SnapshotObjectiveType;

		public SnapshotInteractionState SnapshotInteractionState;

		public bool GenerateSpecificTarget;
	}
}
