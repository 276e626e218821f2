/*
 * Runs the whole game in-process through Host.Program, feeding it text commands (server settings,
 * frames, taps, quit) and checking scene objects, files in a private data folder, captured log
 * lines and what the backend stores. The constructor points GAME_DATA_DIR at a new temporary
 * folder and starts listening to the Unity log before any game start. Dispose stops the game and
 * removes the folder. Most tests begin with Start or EnterCafe and then Run further commands. Get
 * resolves managers from the running scene's container. Backend logs in with the account file the
 * game saved, so it works only after a guest exists; Read and World then fetch and parse the
 * stored world.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CatCafe.Behaviours;
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Managers;
using CatCafe.UI;
using UnityEngine;
using UnityEngine.UI;
using UPlatform;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>
    /// Start and login (server gate, DLC, resume, new guest, Facebook, recover, privacy terms,
    /// café load, save, logout, link to Facebook, network errors, runtime errors). Each test
    /// starts the game itself on a fresh folder, with the backend stand-in that the first start begins there.
    /// </summary>
    public class LoginTests : IDisposable
    {
        /// <summary>
        /// Scene hierarchy paths used by tap commands and by Cafe.TextAt and Cafe.Shown. Modal and
        /// Privacy are built on Login, so moving the login canvas moves all three.
        /// </summary>
        const string Login = "Canvas/LoginUI/";
        const string Modal = Login + "ModalLoginErrorDialoguePanel/";
        const string Privacy = Login + "GDPRPrivacyPanel/";
        const string SettingsButton = "SideButtonsCanvas/SideButtonsPanel/SettingsButtonRoot/Button";
        const string Account = "Canvas/SettingsContainer/Window/ScrollView/Viewport/Content/AccountDataSettings/";
        const string Alert = "Canvas/ModalDialogueContainer/ModalErrorDialoguePanel/";

        /// <summary>
        /// The "N" format gives 32 hex digits with no dashes. Each instance gets its own folder,
        /// and xUnit builds a new instance for every test, so no test sees another's files.
        /// </summary>
        readonly string _dataDir = Path.Combine(Path.GetTempPath(), "game-login-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Every log condition is kept here, in order, so tests can count how often one message
        /// appeared, for example one per settings fetch.
        /// </summary>
        readonly List<string> _log = new List<string>();
        /// <summary>
        /// Only errors, exceptions and asserts are kept, each with its stack trace.
        /// Assert.Empty(_errors) therefore fails on any error logged during the test, not only on
        /// ones tied to the step under test.
        /// </summary>
        readonly List<string> _errors = new List<string>();

        public LoginTests()
        {
            // This must be set before the first Start, because the game reads and writes its
            // account, string table and error files under this folder. The assertions look for
            // those files here.
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", _dataDir);
            // Subscribing in the constructor catches messages from the very first frames of
            // startup, such as the settings fetches counted later.
            Application.logMessageReceived += OnLog;
        }

        public void Dispose()
        {
            // The game is stopped before the variable is cleared and the folder deleted, so
            // deletion comes after the game has finished running. The Exists check covers a test
            // that failed before anything was written.
            Application.logMessageReceived -= OnLog;
            Host.Program.Stop();
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", null);
            if (Directory.Exists(_dataDir))
            {
                Directory.Delete(_dataDir, true);
            }
        }

        [Fact]
        public void BuildBelowTheMinimumVersionStopsAtAnUpdateThatOpensTheStore()
        {
            // The server settings are changed before any frames run, so the first settings fetch
            // already sees them. With a minimum iOS version of 99, this build is below the minimum
            // and only the update modal appears.
            Start("server settings min_version_ios 99", "server settings store_url_web https://store.example/cafe", "frames 30");

            Assert.Equal(Text("UPDATE_REQUIRED"), Cafe.TextAt(Modal + "Title"));
            // A required update has no cancel. Accepting opens the store address from the
            // settings, and no privacy panel or account file follows.
            Assert.False(Cafe.Shown(Modal + "CancelButton"));
            Run("tap " + Modal + "AcceptButton", "frames 30");
            Assert.Equal("https://store.example/cafe", Application.OpenedUrls.Last());
            Assert.False(Cafe.Shown(Privacy));
            Assert.False(File.Exists(AccountFile));
        }

        [Fact]
        public void UpdateBehindTheRecommendedVersionCanBeSkipped()
        {
            Start("server settings recommended_version_ios 99", "frames 30");

            Assert.Equal(Text("UPDATE_RECOMMENDED"), Cafe.TextAt(Modal + "Title"));
            Assert.Equal("OK", Cafe.TextAt(Modal + "AcceptButton/Text"));
            Assert.Equal("Cancel", Cafe.TextAt(Modal + "CancelButton/Text"));
            Assert.False(Cafe.Shown(Privacy));
            // The recommended update's Cancel lets startup go on to the privacy terms.
            Run("tap " + Modal + "CancelButton", "frames 60");
            Assert.True(Cafe.Shown(Privacy));
        }

        [Fact]
        public void MaintenanceIsRetriedThreeTimesSilentlyThenPromptedAndTheRetryGoesOnWhenItEnds()
        {
            Start("server settings maintenance true", "frames 30");

            // Four fetches means the first attempt plus three silent retries before the prompt.
            // The retry then succeeds once maintenance is switched off on the server.
            Assert.Equal(4, _log.Count(m => m == "Get platform settings."));
            Assert.Equal("SERVER CONTACT ERROR", Cafe.TextAt(Modal + "Title"));
            Run("server settings maintenance false", "tap " + Modal + "AcceptButton", "frames 60");
            Assert.True(Cafe.Shown(Privacy));
            Assert.Empty(_errors);
        }

        [Fact]
        public void DownloadedStringTableReplacesTheOneShipped()
        {
            // The server offers the file from EnglishFile as the English table. The game keeps its
            // download as English.json in the data folder, and the privacy title shows the changed
            // text.
            Start("server dlc English " + EnglishFile("Privacy terms, updated"), "frames 60");

            Assert.Equal("Privacy terms, updated", Cafe.TextAt(Privacy + "Title"));
            Assert.True(File.Exists(Path.Combine(_dataDir, "English.json")));
            Assert.Empty(_errors);
        }

        [Fact]
        public void UnreadableDownloadedStringTableLeavesTheShippedOne()
        {
            // A served table of "{}" is valid JSON with no entries. The shipped "Privacy terms"
            // title must survive it with no error logged.
            Directory.CreateDirectory(_dataDir);
            string file = Path.Combine(_dataDir, "Served.json");
            File.WriteAllText(file, "{}");

            Start("server dlc English " + file, "frames 60");

            Assert.Equal("Privacy terms", Cafe.TextAt(Privacy + "Title"));
            Assert.Empty(_errors);
        }

        [Fact]
        public void DlcFileIsFetchedAgainOnlyWhenTheManifestChecksumChanges()
        {
            Start("server dlc English " + EnglishFile("Privacy terms"), "frames 60");
            // The second start gets the same manifest, so the log still holds one download. The
            // third serves changed content, so the checksum differs and a second download happens.
            Start("frames 60");
            Assert.Equal(1, _log.Count(m => m == "Downloading English.json"));

            Start("server dlc English " + EnglishFile("New privacy terms"), "frames 60");

            Assert.Equal(2, _log.Count(m => m == "Downloading English.json"));
            Assert.Equal("New privacy terms", Cafe.TextAt(Privacy + "Title"));
        }

        [Fact]
        public void UnreachableDlcIsRetriedThreeTimesSilentlyThenOffersARetry()
        {
            // DeadUrl returns an address where nothing answers, so each manifest request fails.
            Start("server settings dlc_url " + DeadUrl() + "/dlc/", "frames 30");

            // Four failed attempts open the retry modal: the first plus three silent retries.
            // Accepting runs a further round of four, 4 + 4 = 8, and then prompts again.
            Assert.Equal(4, _log.Count(m => m == "Downloading _manifest.json"));
            Assert.Equal("Retry Update", Cafe.TextAt(Modal + "Title"));
            Run("tap " + Modal + "AcceptButton", "frames 30");
            Assert.Equal(8, _log.Count(m => m == "Downloading _manifest.json"));
            Assert.True(Cafe.Shown(Modal));
            Assert.False(File.Exists(AccountFile));
        }

        [Fact]
        public void SecondStartResumesTheSavedAccountAndWorldWithoutAskingAgain()
        {
            // A first start quit at the privacy terms leaves a user without a world; the next goes on from there.
            Start("frames 60", "quit");
            // The game is stopped so that EnterCafe's Start begins it afresh on the same folder,
            // where the account saved at the privacy terms already exists.
            Host.Program.Stop();
            EnterCafe();
            InventoryManager inventory = Get<InventoryManager>();
            // Each pass adds exactly the XP needed for the next level, so the loop climbs one
            // level per pass until level 4.
            while (inventory.GetPlayerLevel() < 4f)
            {
                inventory.ModifyCurrency(Currency.XP, inventory.GetXPRequiredForNextLevel());
            }
            string id = Get<PlayerAccountManager>().AccountID;
            // The expected total is read before the 25 coins are added, so it holds the balance
            // plus 25.
            long coins = Get<WorldManager>().GetInventory().SC + 25;
            Get<InventoryManager>().ModifyCurrency(Currency.SC, 25);
            // Quit before the first autosave: the save sent at quit lands.
            Run("quit");
            Host.Program.Stop();

            // The second start begins its backend anew, from the records it kept in the save folder.
            Start("frames 150");

            // Furniture count 8 is the new-game layout. Mini interactions switch on at level 4, as
            // reached above.
            Assert.True(Get<StartableManager>().IsGameStarted());
            Assert.Equal(id, Get<PlayerAccountManager>().AccountID);
            Assert.Equal(coins, Get<WorldManager>().GetInventory().SC);
            Assert.Equal(8, UnityEngine.Object.FindObjectsOfType<FurnitureBehaviour>().Length);
            // At level 4 the cats knead and stretch, and the chest, long due, comes a few seconds on, with no XP first.
            Assert.True(Get<MiniInteractionManager>().MiniInteractionsEnabled);
            // After ten seconds of game time, an initiator with no reference instance stands in
            // the world, which is how the chest is found.
            Get<TimeManager>().CheatTime(TimeSpan.FromSeconds(10));
            Run("frames 10");
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<MinigameInitiator>(), i => i.ReferenceInstance == null);
            Assert.Empty(_errors);
        }

        [Fact]
        public void NewGameOnADeviceWithAnAccountStartsAnotherGuest()
        {
            // This returns the first guest's ID. The device has a saved game on the backend but no
            // account file, so the Login choice is offered.
            string first = StartOnDeviceWithAnAccount();
            Assert.True(Cafe.Shown(Login + "LoginButton"));

            Run("tap " + Login + "NewGameButton", "frames 30");
            Assert.True(Cafe.Shown(Privacy));
            Run("tap " + Privacy + "Submit", "frames 150");

            Assert.True(Get<StartableManager>().IsGameStarted());
            Assert.NotEqual(first, Get<PlayerAccountManager>().AccountID);
            Assert.Equal(Constants.AccountTypes.GUEST, SavedAccount().AccountType);
            Assert.Empty(_errors);
        }

        [Fact]
        public void CancelledFacebookLoginShowsTheLoginChoicesAgain()
        {
            StartOnDeviceWithAnAccount();
            // Tapping Login reveals the FacebookButton and RecoverButton choices.
            Run("tap " + Login + "LoginButton");
            Assert.True(Cafe.Shown(Login + "FacebookButton"));
            Assert.True(Cafe.Shown(Login + "RecoverButton"));

            // The FacebookButton tap completes no login here. The screen returns to New Game and
            // Login, with no account file written.
            Run("tap " + Login + "FacebookButton", "frames 30");

            Assert.True(Cafe.Shown(Login + "NewGameButton"));
            Assert.True(Cafe.Shown(Login + "LoginButton"));
            Assert.False(Cafe.Shown(Login + "FacebookButton"));
            Assert.False(Get<LoginManager>().LoggedIn);
            Assert.False(File.Exists(AccountFile));
            // The help that the choices offer opens the FAQ.
            Run("tap " + Login + "HelpButton");
            Assert.Equal("https://support.example/a/faq", Application.OpenedUrls.Last());
            Assert.Empty(_errors);
        }

        [Fact]
        public void RecoveredDeviceAccountResumesItsGameWithoutAskingAgain()
        {
            string first = StartOnDeviceWithAnAccount();
            // Recover lists the device's backend accounts as DeviceAccountCard objects. The card
            // name is the localized guest title, " - ", then the account ID.
            Run("tap " + Login + "LoginButton", "tap " + Login + "RecoverButton", "frames 10");

            DeviceAccountCard card = UnityEngine.Object.FindObjectOfType<DeviceAccountCard>();
            Assert.Equal(Text("GUEST_PASS_TITLE_1") + " - " + first, card.transform.Find("Name").GetComponent<Text>().text);
            // Tapping the card's Button loads that account's game directly. The account file saved
            // afterwards carries the card's ID.
            Run("tap " + Cafe.PathOf(card) + "/Button", "frames 150");

            Assert.True(Get<StartableManager>().IsGameStarted());
            Assert.Equal(first, Get<PlayerAccountManager>().AccountID);
            Assert.Equal(card.AccountID, SavedAccount().AccountID);
            Assert.Empty(_errors);
        }

        [Fact]
        public void AcceptedPrivacyTermsAreKeptOnTheBackendAndTheirPageOpens()
        {
            Start("frames 60");
            // After the first start, the account file exists but the terms are not yet accepted,
            // so the backend flag reads false.
            Assert.False(Read(Backend()).userGame.gdpr_acceptance);

            Run("tap " + Privacy + "Privacy");
            Assert.Equal("http://www.gamestudio.example/privacypolicy/", Application.OpenedUrls.Last());
            // Submit stores the acceptance on the backend within five frames and hides the panel.
            Run("tap " + Privacy + "Submit", "frames 5");

            Assert.True(Read(Backend()).userGame.gdpr_acceptance);
            Assert.False(Cafe.Shown(Privacy));
            // The analytics of this build are let through to the analytics SDK.
            Assert.Contains("Firebase: LogEvent PostGDPR {1=Data was null}", _log);
        }

        [Fact]
        public void CafeLoadPlacesTheNewGameFurnitureAndStartsTheGame()
        {
            EnterCafe();

            // The session count of 1 and the cleared IsNewSave flag show that the new world was
            // built and counted once.
            Assert.True(Get<StartableManager>().IsGameStarted());
            // Eight of the nine new-game pieces stand in the world; the ninth goes to storage.
            Assert.Equal(8, UnityEngine.Object.FindObjectsOfType<FurnitureBehaviour>().Length);
            Assert.False(Get<WorldManager>().WorldInstance.IsNewSave);
            Assert.Equal(1, Get<WorldManager>().GetSessionCount());
            Assert.False(Get<LoadingScreenUI>().gameObject.activeInHierarchy);
            Assert.Empty(_errors);
        }

        [Fact]
        public void AutosaveSendsTheWorldToTheBackendEveryThirtySeconds()
        {
            EnterCafe();
            PlatformServer<WorldInstance, CatCafePublicData> backend = Backend();
            // Here the coins are read after the change, so the value is the new balance.
            Get<InventoryManager>().ModifyCurrency(Currency.SC, 25);
            long coins = Get<WorldManager>().GetInventory().SC;

            // After 700 frames the backend still has the old balance, and after 200 more it has
            // the new one. This brackets when the autosave lands.
            Run("frames 700");
            Assert.NotEqual(coins, World(Read(backend)).InventoryInstance.SC);
            Run("frames 200");

            Assert.Equal(coins, World(Read(backend)).InventoryInstance.SC);
            Assert.Empty(_errors);
        }

        [Fact]
        public void OldSaveIsMigratedWhenLoaded()
        {
            EnterCafe();
            // Saving first puts a world on the backend that can be read back and rewritten as an
            // old save.
            SaveInBackground();
            PlatformServer<WorldInstance, CatCafePublicData> backend = Backend();
            UserData<WorldInstance, CatCafePublicData> saved = Read(backend);
            WorldInstance old = World(saved);
            // The world is made to look like a version 21 save: XP 150 and the delivery fields in
            // their older list form.
            old.SaveVersion = 21;
            old.InventoryInstance.XP = 150;
            // The delivery pools of then: a list of IDs each, a repeated ID once a draw more.
            old.InventoryInstance.firstTimeDeliverySetup = false;
            old.InventoryInstance.BurntInDeliveryIDs = new List<string> { "B02" };
            old.InventoryInstance.NormalDeliveryIDs = new List<string> { "D02", "D04", "D02" };
            // Cafe.Await turns the callback into a return value. The old world's JSON is written
            // straight to the backend under the same user record.
            Cafe.Await<UserData<WorldInstance, CatCafePublicData>>(done => backend.SaveUser(null, saved.userGame, old.ToJson(), true, d => done(d)));

            Start("frames 150");

            WorldInstance world = Get<WorldManager>().WorldInstance;
            // On load, the save is migrated to version 27 and the XP of 150 becomes 600.
            Assert.Equal(27, world.SaveVersion);
            Assert.Equal(600, world.InventoryInstance.XP);
            // Duplicate IDs in the old list are merged into pool entries with counts, in
            // first-seen order. D02, D04, D02 becomes D02:2 then D04:1.
            Assert.Equal(new[] { "D02:2", "D04:1" }, world.EarnedDeliveryTrackerInstance.EarnedDeliveryPool.Select(p => p.DeliveryID + ":" + p.PoolQuantity));
            Assert.Equal("B02", world.EarnedDeliveryTrackerInstance.BurntInDeliveryPool.Single().DeliveryID);
            // Saves from before wall customisations get the new-game wall piece once more.
            Assert.Equal(9, UnityEngine.Object.FindObjectsOfType<FurnitureBehaviour>().Length);
            Assert.False(world.ShouldGiveWallCustomisations);
            SaveInBackground();
            // Saving again writes the migrated version back, so the next load does not migrate
            // again.
            Assert.Equal(27, World(Read(backend)).SaveVersion);
            Assert.Empty(_errors);
        }

        [Fact]
        public void LogoutSavesAndReturnsToTheLoginScreen()
        {
            EnterCafe();
            PlatformServer<WorldInstance, CatCafePublicData> backend = Backend();
            Get<InventoryManager>().ModifyCurrency(Currency.SC, 25);
            long coins = Get<WorldManager>().GetInventory().SC;

            // Logging out through the settings saves the changed coins, deletes the account file
            // and shows the login choices.
            Run("tap " + SettingsButton, "frames 20", "tap " + Account + "LogoutButton/LogoutImage", "frames 60");

            Assert.False(File.Exists(AccountFile));
            Assert.False(Get<LoginManager>().LoggedIn);
            Assert.True(Cafe.Shown(Login + "NewGameButton"));
            Assert.True(Cafe.Shown(Login + "LoginButton"));
            Assert.Equal(coins, World(Read(backend)).InventoryInstance.SC);
            Assert.Empty(_errors);
        }

        [Fact]
        public void CancelledLinkToFacebookLeavesTheGuestAsItWas()
        {
            EnterCafe();
            Run("tap " + SettingsButton, "frames 20");

            // The register tap completes no link here. The guest account type and the button stay,
            // and no alert appears.
            Run("tap " + Account + "RegisterButton", "frames 10");

            Assert.False(Get<PlayerAccountManager>().IsAccountLinkedToFacebook);
            Assert.Equal(Constants.AccountTypes.GUEST, SavedAccount().AccountType);
            Assert.True(Cafe.Shown(Account + "RegisterButton"));
            Assert.False(Cafe.Shown(Alert));
            Assert.Empty(_errors);
        }

        [Fact]
        public void SaveWithoutNetworkIsPromptedUntilTheBackendAnswersAgain()
        {
            EnterCafe();
            PlatformServer<WorldInstance, CatCafePublicData> backend = Backend();
            Get<InventoryManager>().ModifyCurrency(Currency.SC, 25);
            long coins = Get<WorldManager>().GetInventory().SC;
            // From here the server refuses requests until offline is turned off.
            Run("server offline on");

            SaveInBackground();
            Assert.Equal(Text("ERROR_NO_CONNECTION_TITLE"), Cafe.TextAt(Alert + "Title"));
            // Still offline: the retry fails and asks again, with no restart.
            Run("tap " + Alert + "DismissButton", "frames 30");
            Assert.Equal(Text("ERROR_NO_CONNECTION_TITLE"), Cafe.TextAt(Alert + "Title"));
            Assert.True(Get<StartableManager>().IsGameStarted());
            Run("server offline off");
            // With the server back, this dismiss's retry reaches it. The alert closes and the
            // backend holds the new balance.
            Run("tap " + Alert + "DismissButton", "frames 30");

            Assert.False(Cafe.Shown(Alert));
            Assert.Equal(coins, World(Read(backend)).InventoryInstance.SC);
            Assert.Empty(_errors);
        }

        [Fact]
        public void BackendDownAtTheAccountLookupTheLoadOrTheLoginIsPromptedAndTheRetryGoesOnIntoTheCafe()
        {
            // The first start: the account lookup, then the new guest's load, find the backend down.
            Host.Program.Start();
            int lookups = 0;
            // Only the first lookup takes the server down. lookups is 0 on the first call, so
            // Offline becomes true. On later calls it is 1 or more, so Offline becomes false.
            Get<GameLoadManager>().OnRetrievingAccountsForDevice += (sender, e) => Host.Program.Server.Offline = lookups++ == 0;
            Get<GameLoadManager>().OnGameDataDownloading += (sender, e) => Host.Program.Server.Offline = true;
            Run("frames 60");
            // The two prompts answered here are the lookup's and then the new guest's load. The
            // privacy terms follow.
            RetryWhenPromptedWithTheBackendBack();
            RetryWhenPromptedWithTheBackendBack();
            Run("tap " + Privacy + "Submit", "frames 150");
            Assert.True(Get<StartableManager>().IsGameStarted());
            // The world must be on the backend so the next start can log in and load it.
            SaveInBackground();

            // The next start: the login finds it down.
            Host.Program.Start();
            // The account file from the first start makes the game log in. The hook takes the
            // server down at that moment.
            Get<GameLoadManager>().OnLoggingIn += (sender, e) => Host.Program.Server.Offline = true;
            Run("frames 60");
            RetryWhenPromptedWithTheBackendBack();
            Run("frames 90");

            Assert.True(Get<StartableManager>().IsGameStarted());
            Assert.Empty(_errors);
        }

        void RetryWhenPromptedWithTheBackendBack()
        {
            // Checks the generic error modal, then turns the server back on before accepting. If
            // the order were reversed, the retry would fail again.
            Assert.Equal(Text("ERROR_UNKNOWN_TITLE"), Cafe.TextAt(Modal + "Title"));
            Run("server offline off", "tap " + Modal + "AcceptButton", "frames 60");
        }

        [Fact]
        public void LoggedExceptionIsStoredReportedBlocksSavingAndRestartsOnDismiss()
        {
            EnterCafe();
            PlatformServer<WorldInstance, CatCafePublicData> backend = Backend();
            Get<InventoryManager>().ModifyCurrency(Currency.SC, 25);
            long coins = Get<WorldManager>().GetInventory().SC;

            // A logged exception raises the error alert, writes ErrorInstance.json and sends
            // exactly one log to the server.
            Debug.LogException(new InvalidOperationException("Broken in the cafe"));
            Run("frames 10");

            Assert.Equal(Text("ERROR_TITLE"), Cafe.TextAt(Alert + "Title"));
            Assert.Contains("Broken in the cafe", File.ReadAllText(Path.Combine(_dataDir, "ErrorInstance.json")));
            Assert.Contains("Broken in the cafe", (string)Host.Program.Server.Logs.Single()["msg"]);
            // While the error stands, the background save does not reach the backend, so the
            // stored coins differ.
            SaveInBackground();
            Assert.NotEqual(coins, World(Read(backend)).InventoryInstance.SC);

            // Dismissing restarts into the café. ErrorOccured is set to 1 and the data is valid.
            // _errors holds just the one exception.
            Run("tap " + Alert + "DismissButton", "frames 150");

            Assert.Equal(1, PlayerPrefs.GetInt("ErrorOccured"));
            Assert.True(Get<StartableManager>().IsGameStarted());
            Assert.True(Get<PersistenceManager>().DataValid);
            Assert.Single(_errors);
        }

        [Fact]
        public void ErrorAfterALogoutAndBackIsReportedOnce()
        {
            EnterCafe();
            // Log out, then recover the same account from its card and load back into the café.
            Run("tap " + SettingsButton, "frames 20", "tap " + Account + "LogoutButton/LogoutImage", "frames 60");
            Run("tap " + Login + "LoginButton", "tap " + Login + "RecoverButton", "frames 10");
            Run("tap " + Cafe.PathOf(UnityEngine.Object.FindObjectOfType<DeviceAccountCard>()) + "/Button", "frames 150");
            Assert.True(Get<StartableManager>().IsGameStarted());

            Debug.LogError("Broken after coming back");
            Run("frames 10");

            // One error after the logout and return yields a single server log entry, not one per
            // session.
            Assert.Single(Host.Program.Server.Logs);
        }

        void OnLog(string condition, string stackTrace, LogType type)
        {
            _log.Add(condition);
            // Errors, exceptions and asserts go to _errors as well. Warnings and plain logs reach
            // only _log.
            if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
            {
                _errors.Add(condition + "\n" + stackTrace);
            }
        }

        string AccountFile
        {
            // The game's own account record. Tests treat its presence as this device having a
            // logged-in account.
            get { return Path.Combine(_dataDir, "PlayerAccountInstance.json"); }
        }

        /// <summary>Starts the game (again) and runs the commands.</summary>
        string Start(params string[] commands)
        {
            // Each call starts the game again on the same data folder, so files from earlier
            // starts carry over.
            Host.Program.Start();
            return Run(commands);
        }

        static string Run(params string[] commands)
        {
            // One writer gathers the output of all the commands. That text is returned to the
            // caller and checked for failed taps.
            StringWriter output = new StringWriter();
            foreach (string command in commands)
            {
                Host.Program.Run(command, output);
            }
            // A tap on a hidden or missing object fails the test at that command, not at a later
            // assertion.
            Assert.DoesNotContain("tap: no active object", output.ToString());
            return output.ToString();
        }

        /// <summary>A new guest accepts the privacy terms and is in the café.</summary>
        void EnterCafe()
        {
            // Sixty frames reach the privacy panel. Submit, then 150 frames, loads the new guest's
            // café.
            Start("frames 60", "tap " + Privacy + "Submit", "frames 150");
            Assert.True(Get<StartableManager>().IsGameStarted());
        }

        /// <summary>Going to the background saves the game at once.</summary>
        static void SaveInBackground()
        {
            // Simulating the pause makes the game save. The thirty frames let the save request
            // finish before the caller reads the backend.
            EngineHost.SendApplicationPause(true);
            Run("frames 30");
        }

        /// <summary>A guest played on this device, then the app's own record of it was lost; the game starts again.</summary>
        string StartOnDeviceWithAnAccount()
        {
            EnterCafe();
            string id = Get<PlayerAccountManager>().AccountID;
            SaveInBackground();
            // Deleting the file removes the device's record while the backend account remains. The
            // restart then shows the login choices for that device.
            File.Delete(AccountFile);
            Start("frames 60");
            return id;
        }

        static T Get<T>()
        {
            // This resolves from the scene's Zenject container, so it works only while a started
            // game has its SceneContext loaded.
            return UnityEngine.Object.FindObjectOfType<SceneContext>().Container.Resolve<T>();
        }

        static string Text(string key)
        {
            // The expected text comes from the running game's table, so it follows a downloaded
            // table as well as the shipped one.
            return Get<LocalizationManager>().GetString(key);
        }

        /// <summary>A file holding the shipped string table with the privacy terms' title given, for the backend to serve.</summary>
        string EnglishFile(string privacyTitle)
        {
            // The folder may not exist before the first start. Every call writes the same
            // Served.json, so a later call replaces the served content.
            Directory.CreateDirectory(_dataDir);
            string file = Path.Combine(_dataDir, "Served.json");
            // Only the quoted "Privacy terms" value is swapped. If the shipped table lacks that
            // exact string, the file is served unchanged.
            File.WriteAllText(file, Resources.Load<TextAsset>("Data/LocalizationData/English").text.Replace("\"Privacy terms\"", "\"" + privacyTitle + "\""));
            return file;
        }

        /// <summary>The address of a backend that has gone away.</summary>
        static string DeadUrl()
        {
            // A server is started only to get an address, then stopped so that nothing answers
            // there. The trailing slash is trimmed so callers can append a path.
            GameServer.Server gone = new GameServer.Server();
            string url = gone.Start().TrimEnd('/');
            gone.Stop();
            return url;
        }

        AccountInformationInstance SavedAccount()
        {
            // JsonUtility fills the account record. File.ReadAllText throws if the game has not
            // saved or has deleted the file.
            return JsonUtility.FromJson<AccountInformationInstance>(File.ReadAllText(AccountFile));
        }

        /// <summary>The backend, logged in as the account this device saved.</summary>
        PlatformServer<WorldInstance, CatCafePublicData> Backend()
        {
            AccountInformationInstance account = SavedAccount();
            // This is a separate client from the game's, pointed at the same server.
            PlatformServer<WorldInstance, CatCafePublicData> backend = new PlatformServer<WorldInstance, CatCafePublicData>(Host.Program.Server.BaseUrl.TrimEnd('/'));
            string device = SystemInfo.deviceUniqueIdentifier;
            // It logs in with this device's identifier, the saved account ID and type, and keeps
            // the token for later calls.
            backend.AccessToken = Cafe.Await<LoginData>(done => backend.Login(device, account.AccountID, device, (int)account.AccountType, null, d => done(d))).access_token;
            return backend;
        }

        static UserData<WorldInstance, CatCafePublicData> Read(PlatformServer<WorldInstance, CatCafePublicData> backend)
        {
            UserData<WorldInstance, CatCafePublicData> user = Cafe.Await<UserData<WorldInstance, CatCafePublicData>>(done => backend.GetUser(d => done(d)));
            // A failed read fails the test here, not as a wrong value later.
            Assert.False(user.HasErrors());
            return user;
        }

        static WorldInstance World(UserData<WorldInstance, CatCafePublicData> user)
        {
            WorldInstance world = new WorldInstance();
            // The stored world lives in userGameBucketsJson and is parsed into a new WorldInstance
            // each time, so every call reflects the latest save.
            world.FromJson(user.userGameBucketsJson);
            return world;
        }
    }
}
