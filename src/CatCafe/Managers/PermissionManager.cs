/*
 * Wraps the storage-write permission request and the jump to the app's system settings page. A
 * caller passes a handler to RequestStoragePermission, which hooks the granter's callback on first
 * use and then asks for the permission. The result comes back through
 * StoragePermissionRequestCallback, which records it and passes it to the handler exactly once.
 * The recorded status stays Unknown until the first result arrives.
 */
using UnityEngine;

namespace CatCafe.Managers
{
    public class PermissionManager
    {
        public delegate void OnStoragePermissionRequestHandler(PermissionStatus permissionStatus);
        
        private PermissionStatus _currentPermissionStatus = PermissionStatus.Unknown;
        private OnStoragePermissionRequestHandler _handleStoragePermissionRequest;
        private bool _isInited = false;

        public PermissionManager()
        {

        }

        private void Init()
        {
            // The static callback is assigned only once, so a second PermissionManager would take
            // over the callback from the first.
            NoodlePermissionGranter.PermissionRequestCallback = StoragePermissionRequestCallback;
            _isInited = true;
        }

        void StoragePermissionRequestCallback(bool granted)
        {
            if (granted)
            {
                _currentPermissionStatus = PermissionStatus.Granted;
            }
            else
            {
                _currentPermissionStatus = PermissionStatus.Denied;
            }
            HandlePermissionRequestResult(_currentPermissionStatus);
        }
        
        public bool IsStoragePermissionGranted()
        {
            // Unknown and Denied both report false, so this is only true after a granted result
            // has come back.
            return _currentPermissionStatus == PermissionStatus.Granted ? true : false;
        }

        public void RequestStoragePermission(OnStoragePermissionRequestHandler handler)
        {
            // Only one handler is held, so a second request made before the first result arrives
            // replaces the earlier caller's handler.
            _handleStoragePermissionRequest = handler;
            if (_isInited == false)
            {
                Init();
            }
            NoodlePermissionGranter.GrantPermission(NoodlePermissionGranter.NoodleAndroidPermission.WRITE_EXTERNAL_STORAGE);
        }

        void HandlePermissionRequestResult(PermissionStatus permissionStatus)
        {
            if (_handleStoragePermissionRequest != null)
            {
                _handleStoragePermissionRequest(permissionStatus);
                // Clearing the handler makes it one-shot; a later result with no new request
                // reaches the error branch below.
                _handleStoragePermissionRequest = null;
            }
            else
            {
                Debug.LogError("Storage permission request handler not set!");
            }
        }

        public void OpenSettings()
        {
            using (AndroidJavaClass unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (AndroidJavaObject currentActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                // The package name builds a "package:" URI so the settings intent opens this app's
                // own details page.
                string bundleId = currentActivity.Call<string>("getPackageName");
                using (AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri"))
                using (AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("fromParts", "package", bundleId, null))
                using (AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent", ("android.settings.APPLICATION_DETAILS_SETTINGS"), uriObject))
                {
                    intentObject.Call<AndroidJavaObject>("addCategory", "android.intent.category.DEFAULT");
                    intentObject.Call<AndroidJavaObject>("setFlags", 0x10000000);
                    currentActivity.Call("startActivity", intentObject);
                }
            }
        }

    }
}
