/*
 * A photo objective: one SnapshotContentInstance pattern plus how many subjects in a photo must
 * satisfy it. AttemptContentMatch counts the matching subjects against RequiredCount.
 * GetLocalisationKeyForObjective picks the text key that describes the objective, based on the
 * pattern's type, count and fields. GoalInstance stores this object as JSON in its VarString.
 */
using System;
using System.Collections.Generic;
using CatCafe.Enums;

namespace CatCafe.Instances {
    [Serializable]
    public class SnapshotObjectiveInstance {
        public SnapshotContentInstance SnapshotContentInstance;
        public int RequiredCount;
        
        public SnapshotObjectiveInstance(int requiredCount, string itemID, SnapshotObjectiveType snapshotObjectiveType, SnapshotInteractionState snapshotInteractionState) {
            SnapshotContentInstance = new SnapshotContentInstance(itemID, snapshotObjectiveType, snapshotInteractionState);
            RequiredCount = requiredCount;
        }

        /// <summary>
        /// Only reports the flag; AttemptContentMatch does not consult it, so a FullCafe pattern
        /// matches only subjects whose own type is FullCafe.
        /// </summary>
        public bool RequiresFullCafe {
            get { return SnapshotContentInstance.SnapshotObjectiveType == SnapshotObjectiveType.FullCafe; }
        }

        /// <summary>
        /// Every subject is checked, with no early exit. Example: RequiredCount 2 and three
        /// subjects, two of which satisfy the pattern, gives count 2, so the result is true. A
        /// RequiredCount of 0 is met even by an empty list.
        /// </summary>
        public bool AttemptContentMatch(List<SnapshotContentInstance> snapshotContentInstances) {
            int count = 0;
            
            foreach (SnapshotContentInstance instance in snapshotContentInstances) {
                if (SnapshotContentInstance.IsSatisfiedBy(instance)) {
                    count++;
                }
            }

            if (count >= RequiredCount) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Example: a Cat pattern with RequiredCount 1 and a specific ItemID gives
        /// SPECIFIC_SUBJECT; with "-" and Interacting it gives INTERACTION. Any other Cat pattern,
        /// such as RequiredCount 3 with Interacting, falls to RELAXING_CATS. Customer patterns
        /// always give SPECIFIC_SUBJECT, and any remaining type, such as Free, returns the plain
        /// error text instead of a key.
        /// </summary>
        public string GetLocalisationKeyForObjective() {
            if (SnapshotContentInstance.SnapshotObjectiveType == SnapshotObjectiveType.FullCafe) {
                return "SNAPSHOT_GOAL_FULL_CAFE";
            }
            
            if (SnapshotContentInstance.SnapshotObjectiveType == SnapshotObjectiveType.Cat) {
                if (RequiredCount == 1) {
                    if (SnapshotContentInstance.ItemID != "-") {
                        return "SNAPSHOT_GOAL_SPECIFIC_SUBJECT";
                    } else if (SnapshotContentInstance.InteractionState == SnapshotInteractionState.Interacting) {
                        return "SNAPSHOT_GOAL_INTERACTION";
                    }
                }
                return "SNAPSHOT_GOAL_RELAXING_CATS";
            }
            
            if (SnapshotContentInstance.SnapshotObjectiveType == SnapshotObjectiveType.Customer) {
                return "SNAPSHOT_GOAL_SPECIFIC_SUBJECT";
            }

            return "error creating objective string";
        }

        public override string ToString() {
            return string.Format("{0}x {1}, Key: {2}", RequiredCount, SnapshotContentInstance, GetLocalisationKeyForObjective());
        }
    }
}
