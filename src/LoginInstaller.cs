/*
 * Configures dependency injection for the login scene. It binds the scene's LoginSceneManager and
 * a StartableManager taken from the same GameObject as single instances, and it registers
 * factories that create input blockers and device account cards from the assigned prefabs.
 */
using CatCafe.Managers;
using CatCafe.UI;
using CatCafe.UI.InputBlocking;
using Zenject;

public class LoginInstaller : MonoInstaller<LoginInstaller>
{
    public DeviceAccountCard DeviceAccountCardPrefab;
    public LoginSceneManager LoginSceneManager;
    public InputBlocker InputBlockerPanelPrefab;

    public override void InstallBindings()
    {
        Container.BindInstance(LoginSceneManager).AsSingle();
        // The StartableManager is taken from the LoginSceneManager's own GameObject, so both
        // components must be on that object.
        Container.BindInstance(LoginSceneManager.GetComponent<StartableManager>()).AsSingle();
        
        // Each Create call instantiates a new copy of the prefab and names it InputBlockerPanel.
        Container.BindFactory<InputBlocker, InputBlocker.Factory>().FromComponentInNewPrefab(InputBlockerPanelPrefab).WithGameObjectName("InputBlockerPanel");
        Container.BindFactory<CatCafe.UI.DeviceAccountCard, CatCafe.UI.DeviceAccountCard.Factory>().FromComponentInNewPrefab(DeviceAccountCardPrefab).WithGameObjectName("DeviceAccountCard");
    }
}
