/*
 * Describes one subject, either seen in a photo or required by a photo objective, by item ID,
 * subject type and interaction state. When used as a requirement, the values "-", Free and None
 * act as wildcards, and IsSatisfiedBy checks the other instance only on the fields that are not
 * wildcards. The ItemInstance constructor turns a live cat or customer into such a description,
 * reading a cat's AI to see whether it is currently in an interaction.
 */
using System;
using CatCafe.AI;
using CatCafe.Behaviours;
using CatCafe.Enums;

namespace CatCafe.Instances {
    [Serializable]
    public class SnapshotContentInstance {
        public string ItemID;
        public SnapshotObjectiveType SnapshotObjectiveType;
        public SnapshotInteractionState InteractionState;

        //for serialization
        public SnapshotContentInstance() {
            // All three values are the wildcards IsSatisfiedBy skips, so a default instance used
            // as a requirement matches any subject.
            ItemID = "-";
            SnapshotObjectiveType = SnapshotObjectiveType.Free;
            InteractionState = SnapshotInteractionState.None;
        }

        public SnapshotContentInstance(string itemID, SnapshotObjectiveType snapshotObjectiveType, SnapshotInteractionState interactionState) {
            ItemID = itemID;
            SnapshotObjectiveType = snapshotObjectiveType;
            InteractionState = interactionState;
        }

        /// <summary>
        /// Only cats and customers are classified. For any other item the type and interaction
        /// fields keep their enum zero values, and customers never get an interaction state.
        /// </summary>
        public SnapshotContentInstance(ItemInstance itemInstance) {
            ItemID = itemInstance.ItemID;
            if (itemInstance is CatInstance) {
                SnapshotObjectiveType = SnapshotObjectiveType.Cat;
                CatInstance catInstance = (CatInstance) itemInstance;
                CatBehaviour catBehaviour = (CatBehaviour)catInstance.Behaviour;
                CatAI catAI = catBehaviour.AI as CatAI;
                // A cat counts as Interacting exactly when its AI holds a non-null
                // InteractionInstance.
                InteractionState = catAI.InteractionInstance != null ? SnapshotInteractionState.Interacting : SnapshotInteractionState.NotInteracting;
            } else if (itemInstance is CustomerInstance) {
                SnapshotObjectiveType = SnapshotObjectiveType.Customer;
            }
        }

        /// <summary>
        /// Only this instance's wildcards are honoured; the other instance's fields are compared as
        /// they stand. Example: requirement ("-", Cat, Interacting) against subject ("c1", Cat,
        /// NotInteracting) passes the ID and type checks but fails on interaction, so it returns
        /// false.
        /// </summary>
        public bool IsSatisfiedBy(SnapshotContentInstance other) {
            if (ItemID != "-") {
                //then we are looking for something specific
                if (ItemID != other.ItemID) {
                    return false;
                }
            }
            
            if (this.SnapshotObjectiveType != SnapshotObjectiveType.Free) {
                if (this.SnapshotObjectiveType != other.SnapshotObjectiveType) {
                    return false;
                }
            }

            if (this.InteractionState != SnapshotInteractionState.None) {
                if (this.InteractionState != other.InteractionState) {
                    return false;
                }
            }

            //if we haven't found any disparities it's a match so return true
            return true;
        }

        public override string ToString() {
            return string.Format("ItemID: {0}, Type: {1}, Interaction: {2}", ItemID, SnapshotObjectiveType.ToString(), InteractionState.ToString());
        }
    }
}
