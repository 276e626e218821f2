/*
 * Registers the game's app-wide services in the Zenject container when the installer runs. Most
 * managers are bound FromNew().AsSingle(), so the container builds one instance per container the
 * first time it is requested and calls its [Inject] method then. RemoteErrorHandler is the one
 * binding marked NonLazy, so it is built while the container is set up. The server address comes
 * from the GAME_SERVER_URL environment variable, falling back to the production constant. It goes
 * both to the platform server client and, under the id "ServerURL", to anything that injects that
 * string.
 */
using UnityEngine;
using Zenject;

namespace CatCafe.Injection {
    public class GlobalInstaller : MonoInstaller<GlobalInstaller> {
        private const string PRODUCTION_SERVER_URL = "https://platform.gamestudio.example";
        private const string STAGING_SERVER_URL = "https://platform-staging.gamestudio.example";
        private const string MAD_HACK_TO_ACCESS_STAGING_SERVER_WITHOUT_CLOUDFLARE = "http://203.0.113.10";
        private const string TEMP_STAGING_SERVER_FOR_TESTING_RETURN_OF_SERVER_VERSION = "http://203.0.113.11";
        /// <summary>
        /// This is a property, not a field, so the environment variable is read again at each use;
        /// when GAME_SERVER_URL is unset the production address is used.
        /// </summary>
        private static string SERVER_URL => System.Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? PRODUCTION_SERVER_URL;

        public override void InstallBindings() {
            Debug.Log("Installing Global Bindings");

            // GlobalSettings is not constructed here; it is the component already on this
            // installer's GameObject, so that object must carry one.
            Container.BindInstance(GetComponent<GlobalSettings>()).AsSingle();

            Container.Bind<Managers.AnalyticsManager>().FromNew().AsSingle();
            Container.Bind<Managers.CustomerNameManager>().FromNew().AsSingle();
            Container.Bind<Managers.CustomerEthnicityToColorsManager>().FromNew().AsSingle();
            Container.Bind<Managers.DataManager>().FromNew().AsSingle();
            Container.Bind<Managers.DeviceManager>().FromNew().AsSingle();
            Container.Bind<Managers.WorldManager>().FromNew().AsSingle();
            Container.Bind<Managers.InventoryManager>().FromNew().AsSingle();
            Container.Bind<Managers.PlayerAccountManager>().FromNew().AsSingle();
            Container.Bind<Managers.FacebookManager>().FromNew().AsSingle();
            Container.Bind<Managers.LocalizationManager>().FromNew().AsSingle();
            Container.Bind<PersistenceManager>().FromNew().AsSingle();
            Container.Bind<Managers.LoginManager>().FromNew().AsSingle();
            // Unlike the lazy managers, this client is built here with the resolved address. The
            // same instance is then injected wherever PlatformServer<WorldInstance,
            // CatCafePublicData> is requested.
            Container.BindInstance(new UPlatform.PlatformServer<Instances.WorldInstance, Data.CatCafePublicData>(SERVER_URL)).AsSingle();
            Container.Bind<Managers.GameLoadManager>().FromNew().AsSingle();
            Container.Bind<Managers.DLCManager>().FromNew().AsSingle();

            // Zenject creates a new GameObject holding this component the first time it is
            // resolved.
            Container.Bind<CoroutineContainer>().FromNewComponentOnNewGameObject().AsSingle();

            // NonLazy makes the container instantiate this handler during startup even though
            // nothing here asks for it.
            Container.Bind<RemoteErrorHandler>().FromNew().AsSingle().NonLazy();
            Container.Bind<Managers.EncryptionManager>().FromNew().AsSingle();
            Container.Bind<Managers.UIManager>().FromNew().AsSingle();
            Container.Bind<Managers.BackButtonManager>().FromNew().AsSingle();
            Container.Bind<Managers.PlatformSettingsManager>().FromNew().AsSingle();
            Container.Bind<Managers.PermissionManager>().FromNew().AsSingle();

            // Consumers inject the address by requesting a string with the id "ServerURL".
            Container.Bind<string>().WithId("ServerURL").FromInstance(SERVER_URL).AsSingle();
        }
    }
}
