// Stand-in for the NoodlePermissionGranter plugin (global): every permission asked for is refused.
using System;
using UnityEngine;

public static class NoodlePermissionGranter
{
    public enum NoodleAndroidPermission
    {
        WRITE_EXTERNAL_STORAGE
    }

    public static Action<bool> PermissionRequestCallback;

    public static void GrantPermission(NoodleAndroidPermission permission)
    {
        Debug.Log("NoodlePermissionGranter: " + permission + " refused");
        if (PermissionRequestCallback != null)
        {
            PermissionRequestCallback(false);
        }
    }
}
