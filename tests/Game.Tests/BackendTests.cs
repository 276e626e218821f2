/*
 * Logs a new guest in to an in-process GameServer.Server, saves a world with its public data and
 * reads both back, then spends hard currency, once within the balance and once beyond it. Each
 * request goes through PlatformServer and is awaited with Cafe.Await, which runs engine frames
 * until the callback arrives. The engine is reset and given a fresh temporary data path first, and
 * the server is stopped however the test ends.
 */
using System;
using System.IO;
using CatCafe.Data;
using CatCafe.Instances;
using UnityEngine;
using UPlatform;
using Xunit;

namespace Game.Tests
{
    /// <summary>The game's backend client (PlatformServer) against the backend stand-in, callbacks through the frame loop.</summary>
    public class BackendTests
    {
        [Fact]
        public void NewDeviceLogsInSavesReadsBackAndSpendsHardCurrency()
        {
            EngineHost.Reset();
            // A new directory per run keeps earlier saves from leaking into this test, since the
            // engine is one static world that Reset clears.
            EngineHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            GameServer.Server server = new GameServer.Server();
            // The server's address is passed to PlatformServer with its trailing slashes removed.
            PlatformServer<WorldInstance, CatCafePublicData> platform = new PlatformServer<WorldInstance, CatCafePublicData>(server.Start().TrimEnd('/'));
            try
            {
                // Login, as PlayerAccountManager does for a guest: the token it returns is kept for later calls.
                string deviceId = SystemInfo.deviceUniqueIdentifier;
                string accountId = Guid.NewGuid().ToString();
                // The callback arrives on the frame loop, so Await runs up to 20 frames for it and
                // fails if none comes.
                LoginData login = Cafe.Await<LoginData>(done => platform.Login(deviceId, accountId, deviceId, (int)Constants.AccountTypes.GUEST, null, d => done(d)));
                Assert.False(login.HasErrors());
                Assert.Equal(accountId, login.userAccount.account_id);
                platform.AccessToken = login.access_token;

                // Save, as PersistenceManager does: the user game with its public data, and the world JSON.
                WorldInstance world = new WorldInstance();
                world.InventoryInstance.SC = 1234;
                world.InventoryInstance.Level = 7;
                UserGame<CatCafePublicData> userGame = new UserGame<CatCafePublicData> { @public = new CatCafePublicData { level = 7 } };
                UserData<WorldInstance, CatCafePublicData> saved = Cafe.Await<UserData<WorldInstance, CatCafePublicData>>(done => platform.SaveUser(null, userGame, world.ToJson(), true, d => done(d)));
                Assert.False(saved.HasErrors());

                UserData<WorldInstance, CatCafePublicData> read = Cafe.Await<UserData<WorldInstance, CatCafePublicData>>(done => platform.GetUser(d => done(d)));
                Assert.False(read.HasErrors());
                Assert.Equal(7, read.userGame.@public.level);
                WorldInstance loaded = new WorldInstance();
                loaded.FromJson(read.userGameBucketsJson);
                Assert.Equal(1234, loaded.InventoryInstance.SC);
                Assert.Equal(7, loaded.InventoryInstance.Level);

                // Hard currency: a spend lowers the balance; one beyond it is refused and leaves it.
                HCTransactionData start = Cafe.Await<HCTransactionData>(done => platform.InitialiseHCBalance("Generic", 100, d => done(d)));
                Assert.Equal(100, start.current_hc);
                // Each spend passes the transaction id of the previous reply: 100 − 30 gives 70,
                // then 500 is more than 70, so the spend is refused with ERROR_PARAMS_INCORRECT
                // and the balance stays at 70.
                HCTransactionData spent = Cafe.Await<HCTransactionData>(done => platform.SpendHC("Generic", 30, 1, (int)start.hc_transaction_id, d => done(d)));
                Assert.False(spent.HasErrors());
                Assert.Equal(70, spent.current_hc);
                HCTransactionData refused = Cafe.Await<HCTransactionData>(done => platform.SpendHC("Generic", 500, 1, (int)spent.hc_transaction_id, d => done(d)));
                Assert.True(refused.HasErrors());
                Assert.Contains((int)Constants.errors.ERROR_PARAMS_INCORRECT, refused.errors);
                Assert.Equal(70, refused.current_hc);
            }
            finally
            {
                // Stopping in finally ends the server even when an assertion above throws.
                server.Stop();
            }
        }
    }
}
