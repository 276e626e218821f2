/*
 * Downloads a JSON manifest of DLC files from the platform's DLC endpoint, then downloads every
 * listed file whose local content hash differs from the manifest's MD5, or every file when a full
 * download is forced. Each file is fetched over HTTP, saved through DataManager, then re-read and
 * hashed to confirm it arrived intact. Files are chained one after another through success
 * callbacks rather than a loop, with the pending items held in a stack that is built once per run
 * and cleared when it empties. Any failure stops the chain and raises an error event that carries
 * the failed item and the final completion callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using CatCafe.Data;
using CatCafe.Injection;
using UnityEngine;
using UPlatform;
using Zenject;
using CatCafe.Events;
using CatCafe.Enums;
using System.IO;
using CI.HttpClient;

namespace CatCafe.Managers
{
	public class DLCManager
	{
		public event EventHandler<DLCRetrievalErrorEventArgs> OnRetrieveManifestError;
		public event EventHandler<DLCRetrievalErrorEventArgs> OnRetrieveFileError;

        private const string MANIFEST_ASSET_NAME = "_manifest.json";

        private Stack<CatCafe.Data.ManifestItemData> _requiredDLC;
        private WWW _currentDLCDownload;
        private Coroutine _retrievingManifest;
        private Coroutine _retrievingDLCFile;

        private DataManager _dataManager;
        private CoroutineContainer _coroutineContainer;
        private PlatformSettingsManager _platformSettingsManager;

		public string DLCEndPoint { get { return _platformSettingsManager.GetDLCEndPoint(); } }

		/// <summary>
		/// The bracketed build-target tokens are returned literally; this property does no
		/// substitution.
		/// </summary>
		public string DLCAssetBundlesUrl { get { return DLCEndPoint + "/AssetBundles/[BUILD_TARGET]/[BUILD_TARGET]"; } }

        // Return the download progress of the current token
        public float GetDLCProgress
        {
            get 
            {
                try {
                    return _currentDLCDownload != null ? _currentDLCDownload.progress : 0f;
                } catch (Exception e) {
                    Debug.Log("Silly null ref exception despite checking for null.");
                    Debug.Log(e);
                    return 0;
                }
            }
        }

        /// <summary>
        /// True only while a tracked request exists and has not yet finished.
        /// </summary>
        public bool IsDownloading { get { return _currentDLCDownload != null && _currentDLCDownload.isDone == false; } }

        public int TotalFilesToDownload { get; private set; }
        /// <summary>
        /// Counts files already taken off the stack: with 5 to download and 3 still stacked, this
        /// is 2.
        /// </summary>
        public int CurrentDLCIndex { get { return TotalFilesToDownload - Remaining; } }
        public bool IsDownloadingRequiredDLC { get { return _retrievingDLCFile != null; } }
        /// <summary>
        /// Zero when no run is in progress, because the stack is null between runs.
        /// </summary>
        public int Remaining { get { return _requiredDLC?.Count ?? 0; } }

        [Inject]
        private void Initialize(DataManager dataManager, CoroutineContainer coroutineContainer, PlatformSettingsManager platformSettingsManager)
        {
            _dataManager = dataManager;
            _coroutineContainer = coroutineContainer;
            _platformSettingsManager = platformSettingsManager;
        }

        // Kick off the flow of downloading the manifest and subsequently any files required.
        public void RetrieveManifestAndRequiredDLC(bool forceAll, Action onDLCAllDownloaded)
        {
            // Clearing the stack makes RetrieveRequiredDLC rebuild the file list from the freshly
            // downloaded manifest instead of resuming an old run.
            _requiredDLC = null;

            StopDLCDownload();
     
			DoRetrieveFileSSL(
					MANIFEST_ASSET_NAME,
					() => 
					{
                        // Load and save the local manifest information
                        var retrievedManifest = _dataManager.LoadDLCManifest();

                        // The manifest is first saved to disk by the download and then read back
                        // here, so a file that saved but fails to load still counts as an error,
                        // reported with no item.
                        if (!retrievedManifest)
                        {
                            StopDLCDownload();
                            OnRetrieveManifestError?.Invoke(
								this,
                                new DLCRetrievalErrorEventArgs(
                                    null,
                                    onDLCAllDownloaded));
    					}
    					else
    					{
                            HandleManifestDownloaded(forceAll, onDLCAllDownloaded);
                        }
                    },
					() => {
                        OnRetrieveManifestError?.Invoke(
							this,
                            new DLCRetrievalErrorEventArgs(
                                null,
                                onDLCAllDownloaded));
					}
				);
        }

        private void HandleManifestDownloaded(bool forceAll, Action onDLCAllDownloaded)
        {
            RetrieveRequiredDLC(forceAll, onDLCAllDownloaded);
        }

        /// <summary>
        /// Stops whichever tracked coroutine is set and nulls its field, so
        /// IsDownloadingRequiredDLC reads false afterwards.
        /// </summary>
        private void StopDLCDownload()
        {
            if (_retrievingManifest != null)
            {
                _coroutineContainer.StopCoroutine(_retrievingManifest);
                _retrievingManifest = null;
            }

            if(_retrievingDLCFile != null)
            {
                _coroutineContainer.StopCoroutine(_retrievingDLCFile);
                _retrievingDLCFile = null;
            }
        }

        private string CalculateMD5(string data)
        {
            // Null or empty input gives an empty string, not the hash of zero bytes, so it cannot
            // match a non-empty manifest hash.
            if (string.IsNullOrEmpty(data))
            {
                return string.Empty;
            }

            var inputBytes = Encoding.UTF8.GetBytes(data);

            using (var md5 = MD5.Create())
            {
                var hashBytes = md5.ComputeHash(inputBytes);
                // BitConverter yields "0A-1B-..." for the 16 hash bytes; removing dashes and
                // lowercasing gives a 32-character lowercase hex string, the form compared against
                // manifest md5 values.
                return BitConverter.ToString(hashBytes).Replace("-", string.Empty).ToLowerInvariant();
            }
        }

        // Given a locally saved filename, return the MD5 sum of that file.
        private string CalculateLocalFileMD5(string filename)
        {
            // The hash is taken over the decrypted text, UTF-8 encoded by CalculateMD5, not over
            // the raw bytes stored on disk.
            var encryptedData = _dataManager.LoadAndDecryptRawFromFile(filename);
            return CalculateMD5(encryptedData);
        }

        // Return whether the given filename matches the provided MD5.
        private bool DoesFileMD5Match(string filename, string expectedMD5)
        {
            var calculatedMD5 = CalculateLocalFileMD5(filename);
            return calculatedMD5 == expectedMD5;
        }

        // Return whether the given file requires downloading.
        private bool RequiresDownload(string filename, string manifestMD5)
        {
            var localMD5 = CalculateLocalFileMD5(filename);
            var requiresDownload = localMD5 == null || localMD5 != manifestMD5;

            if (requiresDownload)
            {
                Debug.LogFormat("{0} asset missing locally OR MD5 differs from manifest MD5 - requires download", filename);
            }

            return requiresDownload;
        }

        // Loop through all items in the manifest and return a list of them.
        private IEnumerable<ManifestItemData> GetTotalAssetListFromManifest()
        {
            return _dataManager.DLCManifestItems.Items;
        }

        // Loop through all items in the manifest and return a list of those that are required
        private IEnumerable<ManifestItemData> GetRequiredAssetListFromManifest()
        {
            // Where is lazy, so each file is loaded and hashed only when the stack constructor
            // enumerates this sequence.
            return _dataManager.DLCManifestItems.Items.Where(i => RequiresDownload(i.file, i.md5));
        }

        public void AddFileToRetrievalStack(ManifestItemData item)
        {
            // The stack must already exist, so this only works during a run; a pushed item is the
            // next one popped.
            _requiredDLC.Push(item);
        }

        // Do the necessary networking and IO operations to retrieve each required file.
        public void RetrieveRequiredDLC(bool forceAll, Action onDLCAllDownloaded)
        {
            // Lazily setup the _requiredDLC stack the first time we call this function.
            if (_requiredDLC == null)
            {
                var requiredDLCList = forceAll ? GetTotalAssetListFromManifest() : GetRequiredAssetListFromManifest();
                // The Stack constructor pushes items in manifest order, so they pop in reverse:
                // for manifest A, B, C, the download order is C, B, A.
                _requiredDLC = new Stack<ManifestItemData>(requiredDLCList);
                TotalFilesToDownload = _requiredDLC.Count();
            }

            if(_requiredDLC.Count > 0)
            {
                var dlc = _requiredDLC.Pop();
                // Success re-enters this method, which pops the next item from the existing stack;
                // this callback chain is what walks the whole list.
                RetrieveFile(
                    dlc,
                    () => RetrieveRequiredDLC(forceAll, onDLCAllDownloaded),
                    onDLCAllDownloaded);
            }
            else 
            {
                // Nulling the stack lets the next call rebuild the list from the manifest.
                _requiredDLC = null;
                StopDLCDownload();
                onDLCAllDownloaded?.Invoke();
            }
        }

		private void RetrieveFile(ManifestItemData item, Action onRetrievalSuccess, Action onDLCAllDownloaded)
		{
            //Stop previous Token Download
			StopDLCDownload();

			DoRetrieveFileSSL(
				item.FullPath, 
				() => 
				{
					// Validate MD5 
					var downloadedFileMatches = DoesFileMD5Match(item.file, item.md5);

					// A downloaded file that saved but hashes differently from the manifest is
					// reported as a file error and ends the chain at this item.
					if (!downloadedFileMatches)
					{
					    OnRetrieveFileError?.Invoke(
							this,
					        new DLCRetrievalErrorEventArgs(
					            item,
					            onDLCAllDownloaded));
					}
					else
					{
					    onRetrievalSuccess();
					}
                }, 
				() => {
                    OnRetrieveFileError?.Invoke(
						this,
                        new DLCRetrievalErrorEventArgs(
                            item,
                            onDLCAllDownloaded));

                }
			);
		}

		// Given an asset name, start the network request to retrieve it. Handle the error cases, save the file, then call
		// the passed-in upon completion.
		private IEnumerator DoRetrieveFile(string assetName, Action onRetrievalSuccess, Action onRetrievalError)
		{
			var url = DLCEndPoint + "/" + assetName;

            Debug.Log("Downloading " + assetName);
			// The using block disposes the request once the coroutine resumes after it completes
			// and the result has been handled.
			using (var dlcDownload = new WWW(url)) 
			{
                _currentDLCDownload = dlcDownload;

				yield return dlcDownload;

				if(!string.IsNullOrEmpty (dlcDownload.error))
				{
					Debug.Log(assetName + " downloaded with error: " + dlcDownload.error);
			        onRetrievalError();
			    }
			    else
			    {
					// Saving can fail independently of the network, and a failed save is reported
					// through the same error callback.
					var saved = _dataManager.SaveDLCToFile(assetName, dlcDownload.text);

                    if (!saved)
                    {
                        onRetrievalError();
                    }
					else
					{
                        onRetrievalSuccess();
                    }
                }
            }
        }

		/// <summary>
		/// Runs through the HttpClient callback rather than a coroutine, so no coroutine field is
		/// set here.
		/// </summary>
		private void DoRetrieveFileSSL(string assetName, Action onRetrievalSuccess, Action onRetrievalError) {
			var url = DLCEndPoint + "/" + assetName;

            Debug.Log("Downloading " + assetName);

			var client = new HttpClient();

			var uri = new Uri(url);
			client.GetString(uri, (r) =>
			{
				// Any non-success status goes to the error callback and nothing is saved.
				if (!r.IsSuccessStatusCode)
				{
			        onRetrievalError();
				}
				else
				{                         
					// The response body is saved under the requested asset name, which for
					// manifest items is their full path.
					var saved = _dataManager.SaveDLCToFile(assetName, r.Data);

					if (!saved)
					{
                        onRetrievalError();
                    }
					else
					{
                        onRetrievalSuccess();
                    }
                }
            });
            
		}
    }
}
