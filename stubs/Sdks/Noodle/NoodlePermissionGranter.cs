// Stand-in for the NoodlePermissionGranter plugin (global): a permission asked for is granted, as by a user who allows it.
using System;
using UnityEngine;

public static class NoodlePermissionGranter
{
    public enum NoodleAndroidPermission
    {
        WRITE_EXTERNAL_STORAGE
    }

    public static Action<bool> PermissionRequestCallback;

    // The user's answer to the system's prompt: allowed, unless a test refuses for itself.
    public static bool UserAllows = true;

    public static void GrantPermission(NoodleAndroidPermission permission)
    {
        Debug.Log("NoodlePermissionGranter: " + permission + (UserAllows ? " granted" : " refused"));
        if (PermissionRequestCallback != null)
        {
            PermissionRequestCallback(UserAllows);
        }
    }
}
