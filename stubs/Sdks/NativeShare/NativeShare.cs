// Stand-in for the NativeShare plugin (global NativeShare): there is no share sheet; the request is logged.
using UnityEngine;

public static class NativeShare
{
    public static void Share(string body, string filePath, string url, string subject, string mimeType, bool chooser, string chooserText)
    {
        Debug.Log("NativeShare: " + mimeType + " " + filePath + " (no share sheet on this device)");
    }
}
