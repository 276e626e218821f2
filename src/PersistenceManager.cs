/*
 * Loads and saves the world state either to a JSON file under persistentDataPath or through the
 * platform server, depending on GlobalSettings.SaveLocally. Saves are refused while DataValid is
 * false. SaveGame() lets one save run and collapses overlapping requests into one follow-up, and
 * StartSaveLoop calls it every SaveFrequency seconds from a coroutine. Saves below the newest
 * version constant are migrated by UpgradeSaveData before saving and after loading. Server replies
 * are checked for errors, maintenance and reset, and on save also for a server version mismatch. A
 * failed reply raises OnErrorDuringLoad or OnErrorDuringSave with the callback attached; a
 * successful one updates the account's game user data and runs the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UPlatform;
using CatCafe.Managers;
using CatCafe.Injection;
using CatCafe.Data;
using CatCafe.Instances;
using System.Linq;
using CatCafe.Events;

public class PersistenceManager
{
    /// <summary>
    /// Save versions in ascending order. UpgradeSaveData runs the migration for each constant the
    /// save is below, then stamps the last constant, 27.
    /// </summary>
    private const long RELEASE_SAVE_VERSION = 21l;
    private const long XP_CHANGES_SAVE_VERSION = 22l;
    private const long WALL_CUSTOMISATION_SAVE_VERSION = 23l;
    private const long DELIVERY_SAVE_VERSION = 25l;
    private const long SHOP_REFACTOR_SAVE_VERSION = 26l;
    private const long DATA_VALID_MYSTERY_WHIRLPOOL = 27l;

    /// <summary>
    /// Raised after a successful remote load has replaced the account's game user data.
    /// </summary>
    public delegate void GameUserIDChanged();
    public event GameUserIDChanged OnGameUserIDChanged;

    public event EventHandler<PersistenceErrorEventArgs> OnErrorDuringLoad;
    public event EventHandler<PersistenceErrorEventArgs> OnErrorDuringSave;

    private WorldManager _worldManager;
    private PlayerAccountManager _playerAccountManager;
    private PlatformServer<WorldInstance, CatCafePublicData> _platformServer;
    private GlobalSettings _globalSettings;
    private CoroutineContainer _coroutineContainer;
    private PlatformSettingsManager _platformSettingsManager;

    /// <summary>
    /// Handle of the running save loop, or null when the loop is stopped.
    /// </summary>
    private Coroutine _saveLoop;
    /// <summary>
    /// True from the start of a save until its success callback runs.
    /// </summary>
    private bool _saving = false;
    /// <summary>
    /// Records that at least one save was requested while another was running. Any number of such
    /// requests collapse into one follow-up save.
    /// </summary>
    private bool _saveQueued = false;

    /// <summary>Property indicating if the save data is valid.</summary>
    public bool DataValid
    {
        // Reads and writes the flag on the current WorldInstance rather than keeping a separate
        // copy here.
        get { return _worldManager.WorldInstance.DataValid; }
        set { _worldManager.WorldInstance.DataValid = value; }
    }

    [Zenject.Inject]
    private void Initialize(
        WorldManager worldManager,
        PlayerAccountManager playerAccountManager,
        PlatformServer<WorldInstance, CatCafePublicData> platformServer,
        GlobalSettings globalSettings,
        CoroutineContainer coroutineContainer,
        PlatformSettingsManager platformSettingsManager)
    {
        _worldManager = worldManager;
        _playerAccountManager = playerAccountManager;
        _platformServer = platformServer;
        _globalSettings = globalSettings;
        _coroutineContainer = coroutineContainer;
        _platformSettingsManager = platformSettingsManager;
    }

    /// <summary>Saves the game at a frequent interval.</summary>
    public void StartSaveLoop()
    {
        // Stops any existing loop first, so repeated starts never run two loops.
        StopSaveLoop();
        _saveLoop = _coroutineContainer.StartCoroutine(SaveLoopCoroutine());
    }

    /// <summary>Stop the save loop.</summary>
    public void StopSaveLoop()
    {
        if (_saveLoop != null && _coroutineContainer != null)
            _coroutineContainer.StopCoroutine(_saveLoop);
        _saveLoop = null;
        // Resetting both flags also discards any queued save.
        _saving = false;
        _saveQueued = false;
    }

    /// <summary>Save the game coroutine.</summary>
    private IEnumerator SaveLoopCoroutine()
    {
        // The wait object is built once, so a SaveFrequency change takes effect only on the next
        // StartSaveLoop.
        var waiter = new WaitForSeconds(_globalSettings.SaveFrequency);

        while (true)
        {
            yield return waiter;
            SaveGame();
        }
    }

    public void SaveGame()
    {
        // Example: save A starts, then B and C arrive while it runs and only set the queue flag.
        // When A completes, one more save runs on behalf of both.
        if (_saving)
        {
            Debug.LogFormat("Save already in progress, Queueing.");
            _saveQueued = true;
        }
        else
        {
            _saving = true;
            Debug.LogFormat("Save Initiated");
            SaveGame(() =>
            {
                _saving = false;
                Debug.LogFormat("Saved Server Data at: {0}", DateTime.Now.ToString());
                if (_saveQueued)
                {
                    Debug.LogFormat("Previous Save Queued.  Re-triggering save");
                    _saveQueued = false;
                    SaveGame();
                }
            });
        }
    }

    /// <summary>
    /// A save specifically for storing the UserGame to the remote.  Not to be used with any local save method.
    /// </summary>
    public void SaveUserGame(Action onUserDataSaveSuccessful)
    {
        // The null user selects the current user. An empty string is sent in place of the world
        // JSON, so only UserGameData is stored.
        _platformServer.SaveUser(
            null, //User to save, leave as null to save for the current user.
            _playerAccountManager.UserGameData,
            string.Empty,
            true,
            (UserData<WorldInstance, CatCafePublicData> data) =>
            {
                HandleSaveUserResult(data, onUserDataSaveSuccessful);
            });
    }

    /// <summary>Saves the game state.</summary>
    public void SaveGame(Action onUserDataSaveSuccessful)
    {
        // Returns without calling the callback while the data is invalid, for example after
        // ErrorHandlerManager has recorded an error.
        if (DataValid == false)
        {
            Debug.LogWarning("Data invalid, save disabled!");
            return;
        }

        if (_globalSettings.SaveLocally)
        {
            // Local saves finish synchronously, so the callback runs straight after the write.
            SaveLocalGame();
            if (onUserDataSaveSuccessful != null)
                onUserDataSaveSuccessful();
        }
        else
        {
            SaveRemoteGame(onUserDataSaveSuccessful);
        }

    }

    /// <summary>Saves the remote game.</summary>
    private void SaveRemoteGame(Action onUserDataSaveSuccessful)
    {
        // Migrates before serializing, so the stored data carries the newest version.
        if (_worldManager.WorldInstance.SaveVersion < DATA_VALID_MYSTERY_WHIRLPOOL)
        {
            Debug.LogWarningFormat("Saved data version ({0}) less than required version ({1}), migrating save to new version",
                _worldManager.WorldInstance.SaveVersion, DATA_VALID_MYSTERY_WHIRLPOOL);
            UpgradeSaveData();
        }

        Debug.Log("SaveServerData");

        var userToSave = _playerAccountManager.AccountInformation.GameUserData;
        // Replaces the public data with a new object holding only the current inventory level.
        userToSave.@public = new CatCafePublicData();
        userToSave.@public.level = _worldManager.GetInventory().Level;


        _platformServer.SaveUser(
            null, //User to save, leave as null to save for the current user.
            userToSave,
            _worldManager.WorldInstance.ToJson(),
            true,
            (UserData<WorldInstance, CatCafePublicData> data) =>
            {
                HandleSaveUserResult(data, onUserDataSaveSuccessful);
            });
    }

    /// <summary>Saves the local game.</summary>
    private bool SaveLocalGame()
    {
        if (_worldManager.WorldInstance.SaveVersion < DATA_VALID_MYSTERY_WHIRLPOOL)
        {
            Debug.LogWarningFormat("Save data version ({0}) less than required version ({1}), migrating save to new version",
                _worldManager.WorldInstance.SaveVersion, DATA_VALID_MYSTERY_WHIRLPOOL);
            UpgradeSaveData();
        }

        try
        {
            // Serializes the whole world and overwrites the file. Any exception is logged and
            // reported as false.
            string savedGameData = _worldManager.WorldInstance.ToJson();
            File.WriteAllText(SavePath, savedGameData);
            Debug.LogFormat("Saved state to {0}", SavePath);
            return true;
        }
        catch (Exception ex)
        {
            Debug.Log(ex.Message);
            return false;
        }
    }

    /// <summary>Loads the game state.</summary>
    public void LoadGame(Action onUserDataLoadSuccessful = null)
    {
        if (_globalSettings.SaveLocally)
        {
            // Local loads are synchronous, so the callback runs immediately after the load.
            LoadOrCreateLocalGame();
            if (onUserDataLoadSuccessful != null)
                onUserDataLoadSuccessful();
        }
        else
        {
            LoadRemoteGame(onUserDataLoadSuccessful);
        }
    }

    /// <summary>Load or create remote game.</summary>
    private void LoadRemoteGame(Action onUserDataLoadSuccessful)
    {


        _platformServer.GetUser(
            (UserData<WorldInstance, CatCafePublicData> userData) =>
            {
                HandleGetUserDataResult(userData, onUserDataLoadSuccessful);
            });
    }

    /// <summary>Load or create a local game.</summary>
    private bool LoadOrCreateLocalGame()
    {
        try
        {
            // A missing file produces a fresh world through InitialiseState. This branch leaves
            // DataValid as it is.
            if (File.Exists(SavePath) == false)
            {
                Debug.LogFormat("{0} data file doesn't exist: {1}. Creating empty world data.", SAVE_FILE_NAME, SavePath);
                _worldManager.InitialiseState();
            }
            else
            {
                // Read file to end and convert to string.
                var savedGameBannerODE = File.ReadAllText(SavePath);

                _worldManager.WorldInstance.FromJson(savedGameBannerODE);
                // Marks the loaded data valid whatever was read, so it can be saved again.
                DataValid = true;

                // For local loads, migration runs before the reset check; the remote path uses the
                // opposite order.
                if (_worldManager.WorldInstance.SaveVersion < DATA_VALID_MYSTERY_WHIRLPOOL)
                {
                    Debug.LogWarningFormat("Loaded data version ({0}) less than required version ({1}), migrating save to new version",
                        _worldManager.WorldInstance.SaveVersion, DATA_VALID_MYSTERY_WHIRLPOOL);
                    UpgradeSaveData();
                }

                if (_worldManager.WorldInstance.ShouldResetStateOnLoad)
                {
                    Debug.Log("Save file is marked for reset. Creating empty world data.");
                    _worldManager.InitialiseState();
                }
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex.Message);
            // Any exception while reading, parsing or migrating marks the data invalid, which
            // disables saving.
            DataValid = false;
        }

        return DataValid;
    }

    /// <summary>Save file to update save data to minimum viable version</summary>
    private void UpgradeSaveData()
    {
        bool versionChanged = false;

        // Saves below 21 are replaced with fresh state. The checks below then read SaveVersion
        // from that new state.
        if (_worldManager.WorldInstance.SaveVersion < RELEASE_SAVE_VERSION)
        {
            // Reinitialise on initial release with new main model
            _worldManager.InitialiseState();
            // Set new save flag for single use
            _worldManager.WorldInstance.IsNewSave = true;

            // Data change, increment save data version
            versionChanged = true;
        }

        if (_worldManager.WorldInstance.SaveVersion < XP_CHANGES_SAVE_VERSION)
        {
            // Scale existing XP to the new XP values
            _worldManager.GetInventory().XP *= 4;
            versionChanged = true;
        }

        if (_worldManager.WorldInstance.SaveVersion < WALL_CUSTOMISATION_SAVE_VERSION)
        {
            // These people were given wall customisations that they deserve
            _worldManager.WorldInstance.ShouldGiveWallCustomisations = true;
            versionChanged = true;
        }

        if (_worldManager.WorldInstance.SaveVersion < DELIVERY_SAVE_VERSION)
        {
            // Migrate old deliveries into new tracker storage
            foreach (var deliveryInstance in _worldManager.WorldInstance.DeliveryInstanceDB.Items)
            {
                deliveryInstance.IsOpenable = deliveryInstance.IsReadyToOpen;
                deliveryInstance.SlotIndex = deliveryInstance.DeliverySlot - 1;
                deliveryInstance.TimerIsCountingDown = deliveryInstance.IsOpening;
            }

            // Split deliveries into free/earned
            var earnedIndividualDeliveries = _worldManager.WorldInstance.DeliveryInstanceDB.Items
                .Where(i => i.IsFreeDelivery == false).ToList();
            var freeIndividualDeliveries = _worldManager.WorldInstance.DeliveryInstanceDB.Items
                .Where(i => i.IsFreeDelivery).ToList();

            // Get new trackers and assign deliveries to trackers
            _worldManager.WorldInstance.DeliveryInstanceDB = null;
            var earnedDeliveryTracker = _worldManager.WorldInstance.EarnedDeliveryTrackerInstance;
            var freeDeliveryTracker = _worldManager.WorldInstance.FreeDeliveryTrackerInstance;
            earnedDeliveryTracker.EarnedDeliveries.Items = earnedIndividualDeliveries;
            freeDeliveryTracker.CurrentDeliveries.Items = freeIndividualDeliveries;
            // Max is only called when a free delivery exists, because Max on an empty sequence
            // throws.
            if (freeIndividualDeliveries.Any())
                freeDeliveryTracker.LastDeliveryArrivedTime = freeIndividualDeliveries.Max(i => i.DeliveryOpenStartTime);

            // Convert old delivery strings to earned delivery instances
            var oldDeliveryData = _worldManager.GetInventory();
            earnedDeliveryTracker.firstTimeDeliverySetup = oldDeliveryData.firstTimeDeliverySetup;
            earnedDeliveryTracker.NumDeliveries = oldDeliveryData.NumDeliveries;
            earnedDeliveryTracker.DeliveryVersionNumber = oldDeliveryData.DeliveryVersionNumber;

            var newBurntEarnedDeliveries = new List<PooledEarnedDeliveryInstance>();
            // Collapses repeated IDs into pooled counts. An ID list A, B, A becomes A with
            // quantity 2 and B with quantity 1.
            foreach (var burntInDeliveryID in oldDeliveryData.BurntInDeliveryIDs)
            {
                var existingEarnedDelivery = newBurntEarnedDeliveries
                    .FirstOrDefault(i => i.DeliveryID == burntInDeliveryID);
                if (existingEarnedDelivery != null)
                {
                    existingEarnedDelivery.PoolQuantity += 1;
                }
                else
                {
                    newBurntEarnedDeliveries
                        .Add(new PooledEarnedDeliveryInstance(burntInDeliveryID, 1));
                }
            }
            earnedDeliveryTracker.BurntInDeliveryPool = newBurntEarnedDeliveries;
            // The old ID list is cleared once it has been moved into the pool.
            oldDeliveryData.BurntInDeliveryIDs = null;

            var newNormalEarnedDeliveries = new List<PooledEarnedDeliveryInstance>();
            // Builds the normal earned pool from NormalDeliveryIDs with the same counting as the
            // burnt-in pool.
            foreach (var earnedDeliveryID in oldDeliveryData.NormalDeliveryIDs)
            {
                var existingEarnedDelivery = newNormalEarnedDeliveries
                    .FirstOrDefault(i => i.DeliveryID == earnedDeliveryID);
                if (existingEarnedDelivery != null)
                {
                    existingEarnedDelivery.PoolQuantity += 1;
                }
                else
                {
                    newNormalEarnedDeliveries
                        .Add(new PooledEarnedDeliveryInstance(earnedDeliveryID, 1));
                }
            }
            earnedDeliveryTracker.EarnedDeliveryPool = newNormalEarnedDeliveries;
            oldDeliveryData.NormalDeliveryIDs = null;

            // Data change, increment save data version
            versionChanged = true;
        }

        if (_worldManager.WorldInstance.SaveVersion < SHOP_REFACTOR_SAVE_VERSION)
        {
            // V3 shop format is incompatible with any previous releases, so clear it all
            _worldManager.RemoveAllShopItems();
            _worldManager.RemoveAllTimedShopPacks();

            versionChanged = true;
        }

        if (_worldManager.WorldInstance.SaveVersion < DATA_VALID_MYSTERY_WHIRLPOOL)
        {
            // Any save below 27 is made valid again during migration.
            DataValid = true;

            versionChanged = true;
        }
        
        if (versionChanged)
        {
            // One stamp covers the whole run. A save at version 24 runs the delivery, shop and
            // version 27 steps, then ends at 27.
            _worldManager.WorldInstance.SaveVersion = DATA_VALID_MYSTERY_WHIRLPOOL;
        }
    }

    /// <summary>The full save data path</summary>
    private string SavePath
    {
        get { return Path.Combine(Application.persistentDataPath, SAVE_FILE_NAME); }
    }

    private const string SAVE_FILE_NAME = "WorldInstance.json";
    #region Completion Events

    private void HandleSaveUserResult(UserData<WorldInstance, CatCafePublicData> userData, Action onUserDataSaveSuccessful)
    {
        // A save fails on errors, maintenance, reset or a version mismatch. The mismatch test
        // applies only when the reply's version is positive and a local server version is known:
        // reply 5 against local 4 fails, while a reply of 0 skips the test.
        if (userData.HasErrors() || userData.user.maintenance || userData.userGame.maintenance || userData.userGame.reset 
            || (userData.serverVersion > 0 && _platformSettingsManager.ServerVersionHasValue && userData.serverVersion != _platformSettingsManager.ServerVersion))
        {
            //Fail
            Debug.LogFormat("HandleSaveUserResult - Error on save : {0} errors", userData.HasErrors() ? userData.errors.Count : 0);

            // With no subscriber, a failure is only logged and the callback is not run.
            if (OnErrorDuringSave != null)
            {
                OnErrorDuringSave(this, new PersistenceErrorEventArgs(userData, onUserDataSaveSuccessful));
            }
        }
        else
        {
            Debug.LogFormat("HandleSaveUserResult - Success");

            if (_playerAccountManager.AccountInformation != null)
            {
                // Stores the game user data returned by the server, as long as account information
                // exists.
                _playerAccountManager.AccountInformation.GameUserData = userData.userGame;
            }
            if (onUserDataSaveSuccessful != null)
                onUserDataSaveSuccessful();
        }
    }

    private void HandleGetUserDataResult(UserData<WorldInstance, CatCafePublicData> userData, Action onUserDataLoadSuccessful)
    {
        // Loads do not compare server versions; only errors, maintenance and reset cause a
        // failure.
        if (userData.HasErrors() || userData.user.maintenance || userData.userGame.maintenance || userData.userGame.reset)
        {
            //Fail
            if (OnErrorDuringLoad != null)
            {
                OnErrorDuringLoad(this, new PersistenceErrorEventArgs(userData, onUserDataLoadSuccessful));
            }
        }
        else
        {
            //Success
            _worldManager.WorldInstance.FromJson(userData.userGameBucketsJson);
            _playerAccountManager.AccountInformation.GameUserData = userData.userGame;

            if (OnGameUserIDChanged != null)
            {
                OnGameUserIDChanged();
            }

            // On remote loads, the reset check runs before migration, so a reset world is then
            // migrated if its version is old.
            if (_worldManager.WorldInstance.ShouldResetStateOnLoad)
            {
                Debug.Log("Save file is marked for reset. Creating empty world data.");
                _worldManager.InitialiseState();
            }

            if (_worldManager.WorldInstance.SaveVersion < DATA_VALID_MYSTERY_WHIRLPOOL)
            {
                Debug.LogWarningFormat("Loaded data version ({0}) less than required version ({1}), migrating save to new version",
                    _worldManager.WorldInstance.SaveVersion, DATA_VALID_MYSTERY_WHIRLPOOL);
                UpgradeSaveData();
            }

            if (onUserDataLoadSuccessful != null)
                onUserDataLoadSuccessful();
        }
    }
    #endregion
}
