/*
 * Runs a whole first start on its own host, without the shared fixture. It points the game's data
 * folder to a fresh temporary directory, starts the host, and feeds it a fixed list of UI commands
 * while a log handler collects errors. It then checks the started game's objects, pauses the
 * application to force a save, and logs into the backend with a separate client to read the saved
 * world back. A finally block removes the handler, stops the host, clears the variable and deletes
 * the directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CatCafe.Behaviours;
using CatCafe.Data;
using CatCafe.Instances;
using CatCafe.Managers;
using UnityEngine;
using UPlatform;
using Xunit;

namespace Game.Tests
{
    /// <summary>The start, from the server gate to the café: a new guest logs in, accepts the privacy terms, adopts the first cat, customers come, the game is saved.</summary>
    public class StartTests
    {
        /// <summary>
        /// The seconds commands wait between taps; the list runs through the privacy terms, the cat
        /// inventory, the first card and its level-up button, then gives customers ten seconds.
        /// </summary>
        static readonly string[] Commands =
        {
            "seconds 2",
            "tap Canvas/LoginUI/GDPRPrivacyPanel/Toggle",
            "tap Canvas/LoginUI/GDPRPrivacyPanel/Submit",
            "seconds 5",
            "tap MenuPanelCanvasInstance/ResizableCanvas/MenuPanelRoot/MenuPanel/CatInventoryButton",
            "seconds 1",
            "tap Canvas/CatInventory/BG/Viewport/Content/CatInventoryCard",
            "seconds 1",
            "tap Canvas/CatInfoContainer/Window/InfoBG/Mask/Container/Content/LevelUpSection/LevelUpButton",
            "seconds 10",
        };

        [Fact]
        public void NewGuestReachesTheCafeWithACatAndCustomersAndIsSaved()
        {
            List<string> errors = new List<string>();
            // Only error, exception and assert logs are kept, each with its stack trace.
            Application.LogCallback onLog = (condition, stack, type) =>
            {
                if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
                {
                    errors.Add(condition + "\n" + stack);
                }
            };
            // The "N" format gives 32 hex digits without hyphens, so each run gets its own
            // directory.
            string dataDir = Path.Combine(Path.GetTempPath(), "game-start-" + Guid.NewGuid().ToString("N"));
            // The variable is set before Host.Program.Start and cleared in finally.
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
            Application.logMessageReceived += onLog;
            try
            {
                Host.Program.Start();
                StringWriter output = new StringWriter();
                foreach (string command in Commands)
                {
                    Host.Program.Run(command, output);
                }
                // The tap command reports a missing or inactive target in its output and does not
                // throw, so the output is searched for that message.
                Assert.DoesNotContain("tap: no active object", output.ToString());
                Assert.Empty(errors);

                Assert.True(UnityEngine.Object.FindObjectOfType<StartableManager>().IsGameStarted());
                CatBehaviour cat = UnityEngine.Object.FindObjectOfType<CatBehaviour>();
                Assert.NotNull(cat);
                // The first and only cat must be the starting cat.
                Assert.Equal("CAT_003", cat.ItemInstance.ItemID);
                Assert.NotNull(UnityEngine.Object.FindObjectOfType<CustomerBehaviour>());
                // Without the development setting the start is a release build: no dev menu, no build information.
                Assert.False(Cafe.Shown("Canvas/DevMenuPanel"));
                Assert.False(Cafe.Shown("Canvas/BuildInfo"));

                // Going to the background saves at once; the backend then holds the world with the adopted cat.
                EngineHost.SendApplicationPause(true);
                Host.Program.Run("frames 5", output);
                AccountInformationInstance account = JsonUtility.FromJson<AccountInformationInstance>(File.ReadAllText(Path.Combine(dataDir, "PlayerAccountInstance.json")));
                // A new client for the address in GAME_SERVER_URL logs in with the saved account's
                // ID and type and the device identifier.
                PlatformServer<WorldInstance, CatCafePublicData> backend = new PlatformServer<WorldInstance, CatCafePublicData>(Environment.GetEnvironmentVariable("GAME_SERVER_URL"));
                string device = SystemInfo.deviceUniqueIdentifier;
                LoginData login = Cafe.Await<LoginData>(done => backend.Login(device, account.AccountID, device, (int)account.AccountType, null, d => done(d)));
                // The access token from the login authorizes the GetUser call that follows.
                backend.AccessToken = login.access_token;
                UserData<WorldInstance, CatCafePublicData> saved = Cafe.Await<UserData<WorldInstance, CatCafePublicData>>(done => backend.GetUser(d => done(d)));
                Assert.False(saved.HasErrors());
                WorldInstance world = new WorldInstance();
                // The saved buckets are parsed into a fresh WorldInstance, so the check reads the
                // backend's copy and not the running game.
                world.FromJson(saved.userGameBucketsJson);
                // Level 1 shows that the cat was adopted before the save.
                Assert.Contains(world.CatInstanceDB.Items, c => c.ItemID == "CAT_003" && c.Level == 1);

                // Errors are checked again, because the pause and save steps also log.
                Assert.Empty(errors);
            }
            finally
            {
                Application.logMessageReceived -= onLog;
                // The host is stopped before its data directory is deleted.
                Host.Program.Stop();
                Environment.SetEnvironmentVariable("GAME_DATA_DIR", null);
                if (Directory.Exists(dataDir))
                {
                    Directory.Delete(dataDir, true);
                }
            }
        }
    }
}
