/*
 * Hides this object at start unless the device manager's IsiPhoneX flag is set.
 */
using CatCafe.Managers;
using UnityEngine;
using Zenject;

public class iPhoneXRegion : MonoBehaviour
{
    DeviceManager _deviceManager;

    [Inject]
    private void Initialize(DeviceManager deviceManager)
    {
        _deviceManager = deviceManager;
    }

    void Start()
    {
        if (!_deviceManager.IsiPhoneX)
        {
            gameObject.SetActive(false);
        }
    }
}
