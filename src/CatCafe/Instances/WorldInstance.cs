/*
 * Holds the whole saved game world as one serializable object: save metadata, inventory, schedule,
 * statistics, trackers and one provider per kind of game object. The constructor creates every
 * member, so a new world starts with all of its parts present. The save-flag properties forward to
 * SaveInformationInstance. FromJson overwrites this existing object in place with Unity's
 * JsonUtility, and ToJson writes it back out.
 */
using CatCafe.Data;
using CatCafe.Enums;
using UnityEngine;

namespace CatCafe.Instances
{
    [System.Serializable]
    public class WorldInstance
    {

        /// <summary>
        /// Backs the IsNewSave, DataValid, ShouldResetStateOnLoad, SaveVersion and
        /// ShouldGiveWallCustomisations properties below.
        /// </summary>
        public SaveInformationInstance SaveInformationInstance;

        public InventoryInstance InventoryInstance;

        public ScheduleInstance ScheduleInstance;

        public PlayerStatisticsInstance PlayerStatisticsInstance;

        public EnvironmentCustomisationInstance EnvironmentCustomisationInstance;

        public IGEventTrackerInstance IGEventTrackerInstance;

        public UnclaimedGoalRewardsInstance UnclaimedRewards;

        public NewsTrackerInstance NewsTrackerInstance;


        public FCMInstance FCMInstance;
        public FreeDeliveryTrackerInstance FreeDeliveryTrackerInstance;
        public EarnedDeliveryTrackerInstance EarnedDeliveryTrackerInstance;

        public CatProvider CatInstanceDB;

        public CustomerProvider CustomerInstanceDB;

        public CatInteractionsProvider CatInteractionInstanceDB;

        public FurnitureProvider FurnitureInstanceDB;

        public FurnitureStorageProvider FurnitureStorageDB;

        public CollectibleProvider CollectibleInstanceDB;

        public TimedEventInstanceProvider TimedEventInstanceDB;

        public ExpansionAreaInstanceProvider ExpansionAreaInstanceDB;

        public GoalProvider GoalInstanceDB;

        public ShopItemProvider ShopItemInstanceDB;

        public VIPCustomerProvider VIPCustomerDB;

        public TimedShopPackProvider TimedShopPackDB;

        public DeliveryProvider DeliveryInstanceDB;


        /// <summary>
        /// Every field is created here, before any JSON is applied, so these fresh objects are what
        /// a loaded save keeps for any section it does not contain.
        /// </summary>
        public WorldInstance()
        {
            SaveInformationInstance     = new SaveInformationInstance();
            InventoryInstance           = new InventoryInstance();
            ScheduleInstance            = new ScheduleInstance();
            PlayerStatisticsInstance    = new PlayerStatisticsInstance();
            EnvironmentCustomisationInstance = new EnvironmentCustomisationInstance();
            IGEventTrackerInstance      = new IGEventTrackerInstance();
            UnclaimedRewards            = new UnclaimedGoalRewardsInstance();
            NewsTrackerInstance         = new NewsTrackerInstance();

            // legacy
            FCMInstance                 = new FCMInstance();
            FreeDeliveryTrackerInstance = new FreeDeliveryTrackerInstance();
            EarnedDeliveryTrackerInstance = new EarnedDeliveryTrackerInstance();

            // Databases
            CatInstanceDB               = new CatProvider();
            CustomerInstanceDB          = new CustomerProvider();
            CatInteractionInstanceDB    = new CatInteractionsProvider();
            FurnitureInstanceDB         = new FurnitureProvider();
            FurnitureStorageDB          = new FurnitureStorageProvider();
            CollectibleInstanceDB       = new CollectibleProvider();
            TimedEventInstanceDB        = new TimedEventInstanceProvider();
            ExpansionAreaInstanceDB     = new ExpansionAreaInstanceProvider();
            GoalInstanceDB              = new GoalProvider();
            ShopItemInstanceDB          = new ShopItemProvider();
            VIPCustomerDB               = new VIPCustomerProvider();
            TimedShopPackDB             = new TimedShopPackProvider();
            DeliveryInstanceDB          = new DeliveryProvider();
        }

        /// <summary>
        /// These properties keep no state of their own; replacing SaveInformationInstance changes
        /// what all of them read and write.
        /// </summary>
        public bool IsNewSave
        {
            get { return SaveInformationInstance.IsNewSave; }
            set { SaveInformationInstance.IsNewSave = value; }
        }

        public bool DataValid
        {
            get { return SaveInformationInstance.DataValid; }
            set { SaveInformationInstance.DataValid = value; }
        }

        public bool ShouldResetStateOnLoad
        {
            get { return SaveInformationInstance.ShouldResetStateOnLoad; }
            set { SaveInformationInstance.ShouldResetStateOnLoad = value; }
        }

        public long SaveVersion
        {
            get { return SaveInformationInstance.SaveVersion; }
            set { SaveInformationInstance.SaveVersion = value; }
        }

        public bool ShouldGiveWallCustomisations
        {
            get { return SaveInformationInstance.ShouldGiveWallCustomisations; }
            set { SaveInformationInstance.ShouldGiveWallCustomisations = value; }
        }

        /// <summary>
        /// FromJsonOverwrite fills only the fields present in the JSON and leaves the rest as they
        /// are, so a save without a section keeps the constructor's default for it.
        /// </summary>
        public void FromJson(string json)
        {
            JsonUtility.FromJsonOverwrite(json, this);
        }

        public string ToJson()
        {
            // JsonUtility does not write properties, so the flags above are saved only as part of
            // SaveInformationInstance.
            return JsonUtility.ToJson(this);
        }
    }
}
