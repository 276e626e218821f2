/*
 * Routes a request to share a local image to a per-platform provider and reports failures through
 * an optional callback, alongside test helpers. ShareLocalImage picks a provider by platform and
 * checks its login state. It then either delegates to that provider or reports an error to the
 * callback, if one is given, and returns false. TestImageShare copies a bundled streaming-asset
 * image into persistent storage with CopyTestFile, then passes that copy to ShareLocalImage and
 * logs the result.
 */
using System;
using System.Threading;
using System.IO;
using UnityEngine;

namespace Runaway.Extensions.Social
{
	public static class ShareProvider
	{
		public static bool ShareLocalImage(SharePlatform targetPlatform, string filePath, string fileDisplayName, string message, string hashTag, Action<ShareResult, string> resultCallback)
		{
			// Platforms without a case leave this null, which leads to the InvalidProvider branch.
			IShareProvider currentShareProvider = null;
			switch (targetPlatform)
			{
				case SharePlatform.Facebook:
					currentShareProvider = new ShareProviderFacebook();
					break;
				case SharePlatform.Twitter:
					currentShareProvider = new ShareProviderTwitterUnity();
					break;
				case SharePlatform.Instagram:
					currentShareProvider = new ShareProviderInstagram();
					break;
			}

			if (currentShareProvider == null )
			{
				TriggerCallback(ShareResult.InvalidProvider, string.Format("{0} share platform not implemented", targetPlatform), resultCallback);
			}
			else if (currentShareProvider.IsLoggedInForShare)
			{
				// Only here does the return value come from the provider, and the callback is
				// passed on to it rather than invoked here.
				return currentShareProvider.ShareLocalImage(filePath, fileDisplayName, message, hashTag, resultCallback);
			}
			else
			{
				TriggerCallback(ShareResult.LogInError, "ShareProviderUser not logged in", resultCallback);
			}

			// Both error branches reach this line, so callers get false after any callback has
			// already run.
			return false;
		}

		static void TriggerCallback(ShareResult shareResult, string message, Action<ShareResult, string> resultCallback)
		{
			// A null callback is allowed, in which case errors show only through the false return.
			if (resultCallback != null)
			{
				resultCallback(shareResult, message);
			}
		}


		// ------------------------- TEST METHODS ----------------------- //
		public static void TestFacebookShare()
		{
			try
			{
				var testAndroidObj = new AndroidJavaObject("com.sylador.unityextensions.FacebookImageSharer");
				// Get message and print
				string _message = testAndroidObj.CallStatic<string>("getMessage");
				Debug.LogFormat("Result from Android AAR:{0}", _message);

				var testAndroidClass = new AndroidJavaClass("com.sylador.unityextensions.FacebookImageSharer");
					
				// Get message and print
				string _classMessage = testAndroidClass.CallStatic<string>("getMessage");
				Debug.LogFormat("Result from Android AAR:{0}", _classMessage);
			}
			catch (Exception ex)
			{
				Debug.LogException(ex);
			}
		}


		public static void TestImageShare(SharePlatform sharePlatform)
		{
			Debug.LogFormat("Running {0} share test", sharePlatform);

			const string shareFile = "testimage.png";

			// Note on Android, this does not work: string sourceDir = string.Format("apk://{0}", shareFile);
			string sourceDir = Application.streamingAssetsPath + "/" + shareFile;
			string targetDir = Application.persistentDataPath + "/" + shareFile;

			// Copy featured image to target platform
			if (!CopyTestFile(sourceDir, targetDir))
			{
				return;
			}

			ShareLocalImage(sharePlatform, targetDir, shareFile, "This is a test image from CatCafe", "#furistas", (result, message) =>
			{
				Debug.LogFormat("Share image result = {0}, with message {1}", result, message);
			});
		}

		static bool CopyTestFile(string sourceFile, string destFile)
		{
			try
			{
				WWW _www = new WWW(sourceFile);
				// Waits on the calling thread, checking every 500 ms, until the request completes.
				while (!_www.isDone)
				{
					Thread.Sleep(500);
				}
				FileStream _file = new FileStream(destFile, FileMode.Create);
				_file.Write(_www.bytes, 0, _www.bytes.Length);
				_file.Close();
				Debug.LogFormat("Success copying file from {0} ==> {1}", sourceFile, destFile);
				return true;
			}
			catch (Exception ex)
			{
				Debug.LogFormat("Failed to copy file from {0} ==> {1}\n{2}", sourceFile, destFile, ex.Message);
			}

			// Reached only when an exception was caught, and the caller then skips the share.
			return false;
		}
	}
}
