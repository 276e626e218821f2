/*
 * Holds the saved, per-day state of one goal. The constructor copies the static definition from a
 * GoalItemData and stamps the creation day, while other public fields carry running progress and
 * reward flags. DayCreated itself is not serialized; the serialization hooks copy it to and from
 * DayCreatedProxy using DateTime.ToBinary and FromBinary. Photo goals also keep a
 * SnapshotObjectiveInstance encoded as JSON in VarString. It is parsed into a private cache on
 * construction, on load or on first property access, and written back to VarString before each
 * save.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using CatCafe.Data;
using CatCafe.Enums;

namespace CatCafe.Instances {
    [Serializable]
    public class GoalInstance : ItemInstance {
        public bool IsBurntIn;
        
        //How much progress has been made on the goal.
        //Used to track things we want to track as a running total throughout the day.
        public float currentAmount;

        //Is the reward been given for this goal?
        public bool RewardGiven;

        public List<string> customerBioNamesUsed = new List<string>();
        //When the goal became active
        [NonSerialized]
        public DateTime DayCreated; 
        /// <summary>
        /// This is the persisted form of DayCreated; it only matches DayCreated after
        /// OnBeforeSerialize or OnAfterDeserialize has run.
        /// </summary>
        public long DayCreatedProxy; 

        public bool SoloGoal;
        public bool RewardDoubleCheck;
        public GoalType Type;
        public string CatID;
        public CatTrait Trait;
        public Currency CollectType;
        public ItemRarity BasketRarity;
        public float Amount;
        public string RewardType;
        public bool RewardShown;
        public string Description;
        public IconSpriteType GoalIcon;
        public MinigameType Minigame;
        public TrackedEvent EventType;
        public int VarInt;
        public string VarString;
        
        /// <summary>
        /// Parsed copy of VarString for Photo goals; it stays null for every other goal type.
        /// </summary>
        private SnapshotObjectiveInstance _snapshotObjectiveInstance;
        /// <summary>
        /// Leaves every field at its default, so DayCreated holds DateTime's default value until
        /// OnAfterDeserialize sets it.
        /// </summary>
        public GoalInstance() { }

        //Copies base data
        public GoalInstance(GoalItemData goalItemData, DateTime day) : base(goalItemData) {
            SoloGoal = goalItemData.SoloGoal;
            Type = goalItemData.Type;
            CatID = goalItemData.CatID;
            Trait = goalItemData.Trait;
            CollectType = goalItemData.CollectType;
            BasketRarity = goalItemData.BasketRarity;
            Amount = goalItemData.Amount;
            RewardType = goalItemData.RewardType;
            Description = goalItemData.Description;
            GoalIcon = goalItemData.GoalIcon;
            Minigame = goalItemData.Minigame;
            EventType = goalItemData.EventType;
            VarInt = goalItemData.VarInt;
            VarString = goalItemData.VarString;
            DayCreated = day;

            // Photo goals parse their objective at once; a VarString that is not valid JSON makes
            // Newtonsoft throw out of this constructor.
            if(Type == GoalType.Photo)
                _snapshotObjectiveInstance = JsonConvert.DeserializeObject<SnapshotObjectiveInstance>(VarString);
        }
        
        /// <summary>
        /// Non-Photo goals always get null. For Photo goals the cached object is returned, or
        /// VarString is parsed and cached on first access. If VarString is the JSON literal null,
        /// the result is null and parsing repeats on each call.
        /// </summary>
        public SnapshotObjectiveInstance SnapshotObjectiveInstance {
            get { 
                if (Type != GoalType.Photo) {
                    return null;
                }

                if (_snapshotObjectiveInstance != null) {
                    return _snapshotObjectiveInstance;
                }
                
                _snapshotObjectiveInstance = JsonConvert.DeserializeObject<SnapshotObjectiveInstance>(VarString);
                return _snapshotObjectiveInstance;
            }
        }

        public override void OnBeforeSerialize() {
            base.OnBeforeSerialize();

            // ToBinary keeps the DateTime's Kind as well as its ticks, so a local or UTC day
            // round-trips through this long unchanged.
            DayCreatedProxy = DayCreated.ToBinary();

            if (Type == GoalType.Photo) {
                // Writes the cached objective back so that edits made through the property reach
                // the saved VarString.
                VarString = JsonConvert.SerializeObject(_snapshotObjectiveInstance);
            }
        }

        public override void OnAfterDeserialize() {
            base.OnAfterDeserialize();

            // Restores the non-serialized DayCreated before the Photo objective is re-parsed from
            // the loaded VarString.
            DayCreated = DateTime.FromBinary(DayCreatedProxy);
            
            if (Type == GoalType.Photo) {
                _snapshotObjectiveInstance = JsonConvert.DeserializeObject<SnapshotObjectiveInstance>(VarString);
            }
        }
    }
}
