/*
 * Runs a photo mode for the game view. Entering it first requires storage permission, then shows a
 * widget. When the widget reports a shot, a coroutine renders a camera, reads the pixels into a
 * PNG under the persistent data path, opens a share prompt and finally reports the shot's contents
 * to statistics. The Large size instead steps a dedicated camera across the camera bounds and
 * stitches the frames into one wide image. Share results feed a timed reward whose last-claim time
 * lives in the world manager. Injection must run Initialize first, because it wires the widget
 * event and the back button.
 */
using CatCafe.CameraControl;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.SnapshotSharing;
using CatCafe.UI;
using Newtonsoft.Json;
using Runaway.Extensions.Social;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CatCafe.Managers
{
    public class SnapshotModeManager
    {
        /// <summary>
        /// Set only by EnterSnapshotMode and ExitSnapshotMode; the back button and
        /// ToggleSnapshotMode read it to decide what to do.
        /// </summary>
        public bool SnapshotModeIsActive;

        private SnapshotWidget _snapshotWidget;
        private ModalDialogueManager _modalDialogueManager;
        private MenuManager _menuManager;
        private SideButtonsPanel _sideButtonsPanel;
        private PermissionManager _permissionManager;
        private LocalizationManager _localizationManager;
        private StatisticsManager _statsManager;
        private ExpansionManager _expansionManager;
        private CameraBounds _cameraBounds;
        private WorldManager _worldManager;
        private TimeManager _timeManager;
        private DataManager _dataManager;
        private InventoryManager _inventoryManager;

        public delegate void SnapshotModeEnteredHandler();
        public SnapshotModeEnteredHandler OnSnapshotModeEntered;

        public delegate void SnapshotModeExitedHandler();
        public SnapshotModeExitedHandler OnSnapshotModeExited;

        public delegate void OnSnapshotReadyHandler();
        public OnSnapshotReadyHandler OnSnapshotReady;

        public delegate void OnSnapshotCompleteHandler(bool fullCafe);
        public OnSnapshotCompleteHandler OnSnapshotComplete;

        private RenderTexture _rt;
        /// <summary>
        /// Path of the most recent PNG; the Twitter and More share handlers both send whatever the
        /// last capture wrote here.
        /// </summary>
        private string _lastSavePath;

        /// <summary>
        /// Loaded in EnterSnapshotMode before the permission request, so
        /// StoragePermissionRequestHandler has the localized text when the answer arrives later.
        /// </summary>
        private string PERMISSION_DENIED_TITLE;
        private string PERMISSION_DENIED_BODY;
        private string PERMISSION_DENIED_PERMANENTLY_BODY;
        /// <summary>
        /// Half-width and half-height of the main camera's view in world units, written by the
        /// full-cafe capture; MergeTexturesIntoOne reads it for bounds clamping, so it must be set
        /// before the merge runs.
        /// </summary>
        private Vector2 _cameraSize;

        [Inject]
        private void Initialize(SnapshotWidget snapshotWidget,
            ModalDialogueManager modalDialogueManager,
            MenuManager menuManager,
            SideButtonsPanel sideButtonsPanel,
            PermissionManager permissionManager,
            LocalizationManager localizationManager,
            BackButtonManager backButtonManager,
            StatisticsManager statsManager,
            ExpansionManager expansionManager,
            CameraBounds cameraBounds,
            WorldManager worldManager,
            TimeManager timeManager,
            DataManager dataManager,
            InventoryManager inventoryManager)
        {
            _snapshotWidget = snapshotWidget;
            _modalDialogueManager = modalDialogueManager;
            _menuManager = menuManager;
            _sideButtonsPanel = sideButtonsPanel;
            _permissionManager = permissionManager;
            _localizationManager = localizationManager;
            _statsManager = statsManager;
            _expansionManager = expansionManager;
            _cameraBounds = cameraBounds;
            _worldManager = worldManager;
            _timeManager = timeManager;
            _dataManager = dataManager;
            _inventoryManager = inventoryManager;

            // Each event gets an empty handler so the code can invoke it directly; a delegate with
            // no subscribers would be null and the call would throw.
            OnSnapshotModeEntered += HandleSnapshotModeEnteredEmpty;
            OnSnapshotModeExited += HandleSnapshotModeExitedEmpty;
            OnSnapshotReady += HandleSnapshotReadyEmpty;
            OnSnapshotComplete += HandleSnapshotComplete;

            // The widget raises OnSnapshotTaken, which starts the capture coroutines below.
            _snapshotWidget.OnSnapshotTaken += OnSnapshotTakenHandler;
            _snapshotWidget.SetupWithManager(this);

            // Registered under the "Camera" key with priority 150; HandleBackButton's return value
            // tells the back button manager whether the press was used.
            backButtonManager.AddBackButtonAction("Camera", HandleBackButton, 150);
        }

        public void HandleSnapshotModeEnteredEmpty()
        {
        }

        public void HandleSnapshotModeExitedEmpty()
        {
        }

        public void HandleSnapshotReadyEmpty()
        {

        }

        /// <summary>
        /// A full-cafe shot sends only a status flag. Any other shot sends one entry for each cat
        /// and customer found inside the widget's rectangle at the time this runs. After sending,
        /// the widget and the side panel are reset to the widget's current size.
        /// </summary>
        public void HandleSnapshotComplete(bool fullCafe)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            if (fullCafe)
            {
                data["FULL_CAFE_STATUS"] = "true";
            }
            else
            {
                List<SnapshotContentInstance> itemsInShot = GetItemInstancesInShot(GetCameraWorldRect());
                foreach (SnapshotContentInstance instance in itemsInShot)
                {
                    // Keys come from GetHashCode, so if two instances report the same hash code,
                    // the later entry replaces the earlier one.
                    data[instance.GetHashCode().ToString()] = JsonConvert.SerializeObject(instance);
                }
            }

            _statsManager.SendEvent(TrackedEvent.TakeSnapshot, data);

            _snapshotWidget.HandleSnapshotComplete();
            _sideButtonsPanel.SetCameraActive(_snapshotWidget.CurrentSize);
        }

        /// <summary>
        /// Consumes the back press only while the mode is active; otherwise it returns false so
        /// other back actions can run.
        /// </summary>
        private bool HandleBackButton()
        {
            if (SnapshotModeIsActive)
            {
                ExitSnapshotMode();
                return true;
            }

			return false;
        }

        /// <summary>
        /// The coroutines run on the widget, because this class is not a MonoBehaviour and cannot
        /// start them itself. Large uses the stitched capture, and every other size crops a single
        /// frame from the main camera.
        /// </summary>
        public void OnSnapshotTakenHandler(SnapshotWidget widget)
        {
            //Re-set the target texture of the camera to render to directly to the 
            //screen.
            RenderTexture.active = null;

            // Needs an active scene object named exactly "ScreenshotCamera" with a Camera
            // component on it.
            Camera finalCamera = GameObject.Find("ScreenshotCamera").GetComponent<Camera>();

            if (widget.CurrentSize == SnapshotCameraSize.Large)
            {
                widget.StartCoroutine(WaitForFrameToTakeFullCafePhoto(finalCamera));
            }
            else
            {
                widget.StartCoroutine(WaitForFrameToTakePhoto(Camera.main));
            }
        }

        /// <summary>
        /// GetWorldCorners fills the corners in the order bottom-left, top-left, top-right,
        /// bottom-right, so index 0 is the minimum corner and index 2 the maximum.
        /// </summary>
        private Rect GetCameraWorldRect()
        {
            RectTransform cameraTransform = _snapshotWidget.RootRect.transform as RectTransform;
            Vector3[] corners = new Vector3[4];
            cameraTransform.GetWorldCorners(corners);
            return Rect.MinMaxRect(corners[0].x, corners[0].y, corners[2].x, corners[2].y);
        }

        /// <summary>
        /// Only cats flagged IsInWorld are tested. Each position is tested with an upward offset:
        /// half a unit for cats and a full unit for customers. For example, a cat at (3, 2) is
        /// tested at (3, 2.5).
        /// </summary>
        private List<SnapshotContentInstance> GetItemInstancesInShot(Rect cameraRect)
        {
            List<CatInstance> cats = _worldManager.GetAllCats().Where(i => i.IsInWorld == true).ToList();
            List<CustomerInstance> customers = _worldManager.GetAllCustomersInWorld();

            List<SnapshotContentInstance> itemInstances = new List<SnapshotContentInstance>();
            foreach (CatInstance cat in cats)
            {
                if (cameraRect.Contains(cat.Behaviour.transform.position + (Vector3.up / 2)))
                {
                    itemInstances.Add(new SnapshotContentInstance(cat));
                }
            }
            foreach (CustomerInstance customer in customers)
            {
                if (cameraRect.Contains(customer.Behaviour.transform.position + (Vector3.up)))
                {
                    itemInstances.Add(new SnapshotContentInstance(customer));
                }
            }

            return itemInstances;
        }

        /// <summary>
        /// Signals listeners, then waits one frame and then the end of the next frame, so that
        /// ReadPixels copies a finished frame from the screen. OnSnapshotTakenHandler sets
        /// RenderTexture.active to null for this reason.
        /// </summary>
        private IEnumerator WaitForFrameToTakePhoto(Camera camera)
        {
            OnSnapshotReady();
            yield return null;

            // Wait until all frame rendering is done. NB: Cannot use WaitForFixedUpdate as this
            // means that the coroutine will wait until the physics update before continuing,
            // which is triggered once before the first Update() call.
            yield return new WaitForEndOfFrame();

            // Read after the waits, so a size change made during them is the one used.
            SnapshotCameraSize takenWithSize = _snapshotWidget.CurrentSize;

            camera.Render();
            RectTransform widgetRectTransform = _snapshotWidget.RootRect;
            Rect widgetRect = widgetRectTransform.rect;
            Vector2 widgetLocation = widgetRectTransform.anchoredPosition;
            float xExtent = widgetRect.width / 2f;
            float yExtent = widgetRect.height / 2f;
            // Half the widget's size is subtracted from its anchored position, which gives the
            // bottom-left corner in canvas units; multiplying by the scale factor turns that into
            // screen pixels. Example: anchored at (300, 200), size 400×300, scale 2 gives
            // ((300-200), (200-150)) × 2 = (200, 100).
            Vector2 widgetMinPoint = new Vector2(widgetLocation.x - xExtent, widgetLocation.y - yExtent) * _snapshotWidget.ParentCanvas.scaleFactor;

            Vector2 pixelDimensions = GetPixelDimensionsForCameraSize(takenWithSize);
            // The configured pixel size is also scaled, so Medium at 400×300 with scale 2 reads an
            // 800×600 block starting at the corner worked out above.
            Vector2 canvasDimensions = pixelDimensions * _snapshotWidget.ParentCanvas.scaleFactor;
            //Create a new texture to copy the image over
            Texture2D photo = new Texture2D((int)canvasDimensions.x, (int)canvasDimensions.y, TextureFormat.RGB24, false);
            //Copy the pixels from the RenderTexture to the new Texture
            photo.ReadPixels(new Rect(widgetMinPoint.x, widgetMinPoint.y, canvasDimensions.x, canvasDimensions.y), 0, 0);
            photo.Apply();

            //Encode the photo as a PNG
            byte[] bytes = photo.EncodeToPNG();
            //Destroy the Texture
            GameObject.Destroy(photo);

            // The file name is fixed, so each single-frame capture overwrites the previous file.
            _lastSavePath = GetImageLocation() + ".png";
            System.IO.File.WriteAllBytes(_lastSavePath, bytes);

            _modalDialogueManager.CreateSnapshotSharePrompt(_lastSavePath, takenWithSize);

            RenderTexture.active = null;

            yield return null;

            // Fires one frame after the share prompt opens; HandleSnapshotComplete then measures
            // the widget's rectangle as it is at that moment.
            OnSnapshotComplete(false);

        }

        /// <summary>
        /// Copies the main camera's zoom onto the screenshot camera and counts how many view-widths
        /// fit from x = 0 to the bounded right edge. It renders one frame at each step, stitches
        /// and saves the frames, then restores both cameras and the screenshot camera's position.
        /// </summary>
        private IEnumerator WaitForFrameToTakeFullCafePhoto(Camera camera)
        {
            OnSnapshotReady();
            yield return null;

            yield return new WaitForEndOfFrame();

            SnapshotCameraSize takenWithSize = _snapshotWidget.CurrentSize;
            float desiredCameraSize = GetOrthographicSizeFromCameraSize(takenWithSize);

            Camera tempCam = Camera.main;
            tempCam.enabled = false;
            camera.enabled = true;
            // Matching the orthographic size makes each frame cover the same world area as the
            // player's view.
            camera.orthographicSize = tempCam.orthographicSize;

            float vertExtent = tempCam.orthographicSize;
            // Worked as half-height times aspect ratio: size 5 on a 1920×1080 screen gives 5 ×
            // 1920 / 1080 ≈ 8.89.
            float horzExtent = vertExtent * Screen.width / Screen.height;
            _cameraSize = new Vector2(horzExtent, vertExtent);

            // Get Full Area of Cafe
            Rect areaUnlocked = _expansionManager.GetTotalUnlockedArea();
            Debug.Log(areaUnlocked);

            // The world x of the screen's right edge equals half the view width only when the
            // camera sits at x = 0, which is where the end of this coroutine puts it back.
            Vector3 camHalfExtents = camera.ScreenToWorldPoint(new Vector3(camera.pixelWidth, 0, 0));
            float worldCamWidth = camHalfExtents.x * 2;
            int numImagesRequired = 0;
            float tempXPos = 0;
            // Steps one view-width at a time while the bounds-clamped x of the next step still
            // lies beyond the current step. Example: a width of 10 and a clamp that passes x
            // through up to 25 gives steps 10, 20 and 30, then stops at 40, because the clamp
            // returns 25 and 25 < 30. Adding the frame at 0 makes 4 frames. If the first check
            // fails, only one frame is taken.
            while (tempXPos < _cameraBounds.GetClosestInBoundsPoint(new Vector2(tempXPos + worldCamWidth, 0), _cameraSize).x) 
            {
                tempXPos += worldCamWidth;
                numImagesRequired++;
            }
            numImagesRequired++;
            Texture2D[] texture2Ds = new Texture2D[numImagesRequired];

            Vector3 pos = new Vector3(0, 0, -10);
            for (int i = 0; i < numImagesRequired; i++)
            {
                if (i > 0)
                {
                    pos.x += worldCamWidth;
                }
                camera.transform.position = pos;
                
                camera.Render();

                // Every frame reads from pixel (0, 0) with the Large dimensions.
                // MergeTexturesIntoOne then reads blocks up to Screen.width wide and Screen.height
                // tall from these frames, so the dimensions must cover the screen.
                Vector2 pixelDimensions = GetPixelDimensionsForCameraSize(takenWithSize);
                //Create a new texture to copy the image over
                Texture2D photo = new Texture2D((int)pixelDimensions.x, (int)pixelDimensions.y, TextureFormat.RGB24, false);
                //Copy the pixels from the RenderTexture to the new Texture
                photo.ReadPixels(new Rect(0, 0, pixelDimensions.x, pixelDimensions.y), 0, 0);
                photo.Apply();
                texture2Ds[i] = photo;
            }

            // The cameras are restored before merging; the screenshot camera stays at the last
            // step's position because the merge measures from it.
            tempCam.enabled = true;
            camera.enabled = false;

            // The merge writes the stitched PNG itself; the separate frames are destroyed only
            // after it returns.
            MergeTexturesIntoOne(texture2Ds, camera, camHalfExtents.x);
            foreach (Texture2D frame in texture2Ds)
            {
                GameObject.Destroy(frame);
            }

            // Must stay the same path that MergeTexturesIntoOne writes to: the image location plus
            // "stitched.png".
            _lastSavePath = GetImageLocation() + "stitched.png";

            _modalDialogueManager.CreateSnapshotSharePrompt(_lastSavePath, takenWithSize);
            
            RenderTexture.active = null;

            yield return null;

            OnSnapshotComplete(true);

            // Reset pos
            camera.transform.position = new Vector3(0, 0, -10);
        }

        /// <summary>
        /// Lays the frames side by side at Screen.width each and trims the last frame at the right
        /// edge of the clamped final view. Continuing the example with Screen.width 1000 and a
        /// half-width of 5: the camera is at 30 and clamps to 25, so the right edge is at 30, which
        /// is screen x 500. The total width is 4000 − (1000 − 500) = 3500.
        /// </summary>
        private void MergeTexturesIntoOne(Texture2D[] texture2Ds, Camera finalCam, float camHalfExtents)
        {
            int defWidth = Screen.width;
            int totalWidth = Screen.width * texture2Ds.Length;
            int height = Screen.height;
            
            float closestPointToLeft = _cameraBounds.GetClosestInBoundsPoint(new Vector2(finalCam.transform.position.x, 0), _cameraSize).x;
            float finalCamRight = closestPointToLeft + camHalfExtents;
            int finalCamRightX = (int)finalCam.WorldToScreenPoint(new Vector3(finalCamRight, 0, 0)).x;

            totalWidth -= Screen.width - finalCamRightX;

            // We trim the top picture from the originally expected height by this amount as it contains the snapshot widget which we do not want
            int yOffset = (int)(height * 0.1f);
            height -= yOffset;

            Texture2D mergedTexture = new Texture2D(totalWidth, height, TextureFormat.RGB24, false);
            Color[] colours = texture2Ds[0].GetPixels(0, yOffset, defWidth, height);
            mergedTexture.SetPixels(0, 0, defWidth, height, colours);
            // Middle frames are copied at full width to columns defWidth × i. The last frame
            // copies only finalCamRightX columns, so in the example it starts at 3000, copies 500
            // columns and ends exactly at 3500.
            for (int i = 1; i < texture2Ds.Length; i++)
            {
                int startingPosition = defWidth * i;

                if (i < texture2Ds.Length - 1)
                {
                    colours = texture2Ds[i].GetPixels(0, yOffset, defWidth, height);
                    mergedTexture.SetPixels(startingPosition, 0, defWidth, height, colours);
                } else
                {
                    colours = texture2Ds[i].GetPixels(0, yOffset, finalCamRightX, height);
                    mergedTexture.SetPixels(startingPosition, 0, finalCamRightX, height, colours);
                }
            }
            mergedTexture.Apply();
            byte[] bytes = mergedTexture.EncodeToPNG();
            GameObject.Destroy(mergedTexture);
            string saveLocation = GetImageLocation();
            System.IO.File.WriteAllBytes(saveLocation + "stitched.png", bytes);
        }

        /// <summary>
        /// Combines the persistent data path with a fixed file-name prefix; callers append the
        /// suffix, so every capture reuses the same one or two file names.
        /// </summary>
        private string GetImageLocation()
        {
            string accurateImagePath = System.IO.Path.Combine(Application.persistentDataPath, "MyCatCafe_");
            return System.IO.Path.GetFullPath(accurateImagePath);
        }

        private void SetupRenderTexture(int width, int height)
        {
            _rt = new RenderTexture(width, height, 24, RenderTextureFormat.ARGB32);
            _rt.Create();
        }

        public void ToggleSnapshotMode()
        {
            if(SnapshotModeIsActive)
            {
                ExitSnapshotMode();
            }
            else
            {
                EnterSnapshotMode();
            }
        }

        /// <summary>
        /// Once permission is granted, menus are deselected, the entered event fires, and the
        /// widget and side panel start at Medium size. Without permission, the dialogue strings are
        /// loaded and a request goes out; its callback calls this method again if the answer is
        /// Granted.
        /// </summary>
        public void EnterSnapshotMode()
        {
            bool storagePermissionGranted = _permissionManager.IsStoragePermissionGranted();
            if (storagePermissionGranted)
            {
                _menuManager.DeselectAllButtons(true);
                OnSnapshotModeEntered();
                Debug.Log("Snapshot mode entered");

                SnapshotModeIsActive = true;
                _snapshotWidget.gameObject.SetActive(true);
                _snapshotWidget.SetToCameraSize(SnapshotCameraSize.Medium);
                _sideButtonsPanel.SetCameraActive(SnapshotCameraSize.Medium);
            } else
            {
                PERMISSION_DENIED_TITLE = _localizationManager.GetString("PERMISSION_DENIED_TITLE");
                PERMISSION_DENIED_BODY = _localizationManager.GetString("PERMISSION_DENIED_BODY");
                PERMISSION_DENIED_PERMANENTLY_BODY = _localizationManager.GetString("PERMISSION_DENIED_PERMANENTLY_BODY");
                _permissionManager.RequestStoragePermission(StoragePermissionRequestHandler);
            }
        }

        /// <summary>
        /// On Granted, EnterSnapshotMode runs again and checks permission once more before showing
        /// the widget. Denied and PermanentlyDenied both show a dialogue that opens the app
        /// settings if accepted. Any other status does nothing.
        /// </summary>
        private void StoragePermissionRequestHandler(PermissionStatus permissionStatus)
        {
            switch (permissionStatus)
            {
                case PermissionStatus.Granted:
                    Debug.Log("Storage permission granted");
                    EnterSnapshotMode();
                    break;
                case PermissionStatus.Denied:
                    Debug.Log("Storage permission denied");
                    _modalDialogueManager.CreateNotificationDialogue(PERMISSION_DENIED_TITLE, PERMISSION_DENIED_PERMANENTLY_BODY, true, (accepted) =>
                    {
                        if (accepted)
                        {
                            _permissionManager.OpenSettings();
                        }
                    });
                    break;
                case PermissionStatus.PermanentlyDenied:
                    Debug.Log("Storage permission permanently denied");
                    _modalDialogueManager.CreateNotificationDialogue(PERMISSION_DENIED_TITLE, PERMISSION_DENIED_PERMANENTLY_BODY, true, (accepted) =>
                    {
                        if (accepted)
                        {
                            _permissionManager.OpenSettings();
                        }
                    });
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The exited event fires before the flag is cleared, so listeners still see
        /// SnapshotModeIsActive as true.
        /// </summary>
        public void ExitSnapshotMode()
        {
            OnSnapshotModeExited();
            Debug.Log("Snapshot mode exited");

            SnapshotModeIsActive = false;
            _snapshotWidget.gameObject.SetActive(false);
        }

        public void FacebookShareHandler()
        {
            Debug.Log("FB SHARE");
        }

        /// <summary>
        /// Copies the path before closing the modal, then posts the image under the fixed name
        /// "Image.png" with a fixed link and tag; the outcome arrives in HandleOnShareComplete.
        /// </summary>
        public void TwitterShareHandler()
        {
            string filePath = _lastSavePath;
            _modalDialogueManager.CloseModalDialogue(true);
            ShareProvider.ShareLocalImage(SharePlatform.Twitter, filePath, "Image.png", "http://share-link.example/app", "#furistas", HandleOnShareComplete);

        }

        /// <summary>
        /// On success, the statistics event is sent every time, and the reward dialogue appears
        /// only while the incentive window is open. Cancelled does nothing. Every other result
        /// shows the failure dialogue.
        /// </summary>
        private void HandleOnShareComplete(ShareResult result, string message)
        {
            switch (result)
            {
                case ShareResult.Success:
                    if (IsSharingIncentiveActive())
                    {
                        // The window is checked first because GiveSnapshotIncentive resets the
                        // last-claim time, which closes the window for one full interval.
                        GiveSnapshotIncentive();
                        string successTitle = _localizationManager.GetString("SNAPSHOT_SHARE_SUCCESS_TITLE");
                        string successBody = _localizationManager.GetString("INCENTIVISED_SHARE_FEEDBACK_DESCRIPTION");
                        string fullSuccessBody = string.Format(successBody, GetIncentivisedShareReward());
                        _modalDialogueManager.CreateNotificationDialogue(successTitle, fullSuccessBody, false);
                    } else
                    {
                        _modalDialogueManager.CreateNotificationDialogue("SNAPSHOT_SHARE_SUCCESS_TITLE", "SNAPSHOT_SHARE_SUCCESS_DESCRIPTION", false);
                    }
                    _statsManager.SendEvent(TrackedEvent.SnapshotSharedTwitter);
                    break;
                case ShareResult.Cancelled:
                    break;
                default:
                    _modalDialogueManager.CreateNotificationDialogue("SNAPSHOT_SHARE_FAILURE_TITLE", "SNAPSHOT_SHARE_FAILURE_DESCRIPTION", false);
                    break;
            }
        }

        public void DeviceSaveHandler()
        {
            Debug.Log("Twitter SHARE");
        }

        /// <summary>
        /// Only logs whether a file exists at the given path.
        /// </summary>
        public void DeviceSaveHandler(string snapshotSavePath)
        {
            if (System.IO.File.Exists(snapshotSavePath))
            {
                Debug.LogFormat("SavedSnapshotExists: {0}", true);
            } else
            {
                Debug.LogFormat("SavedSnapshotExists: {0}", false);
            }

            Debug.Log("Device save");
        }

        /// <summary>
        /// Hands the last saved PNG to the native share sheet, with an empty subject and no
        /// recipients.
        /// </summary>
        public void MoreHandler()
        {
            string filePath = _lastSavePath;
            string chooser = "Select sharing app";
            string text = "Furistas snapshot";
            string subject = string.Empty;
            string emailRecipients = string.Empty;

            NativeShare.Share(subject, filePath, emailRecipients, text, "image/png", true, chooser);
        }

        /// <summary>
        /// Any value other than the three named sizes gives Vector2.zero.
        /// </summary>
        public Vector2 GetPixelDimensionsForCameraSize(SnapshotCameraSize cameraSize)
        {
            switch (cameraSize)
            {
                case SnapshotCameraSize.Small:
                    return _snapshotWidget.SmallDimensions;
                case SnapshotCameraSize.Medium:
                    return _snapshotWidget.MediumDimensions;
                case SnapshotCameraSize.Large:
                    return _snapshotWidget.LargeDimensions;
                default:
                    return Vector2.zero;
            }
        }

        /// <summary>
        /// Every named size maps to 5; any other value maps to 1.2.
        /// </summary>
        private float GetOrthographicSizeFromCameraSize(SnapshotCameraSize cameraSize)
        {
            switch (cameraSize)
            {
                case SnapshotCameraSize.Small:
                    return 5;
                case SnapshotCameraSize.Medium:
                    return 5;
                case SnapshotCameraSize.Large:
                    return 5;
                default:
                    return 1.2f;
            }
        }

        /// <summary>
        /// Uses the first config row. The window is open when last claim + interval &lt; now, with
        /// a strict comparison. Example: last claim 1000 and interval 3600 means the window opens
        /// only once GetTime returns more than 4600.
        /// </summary>
        public bool IsSharingIncentiveActive()
        {
            return (_worldManager.GetLastSnapshotIncentivisedShareTime() + _dataManager.MiscConfigDB.Items[0].IncentivisedShareInterval) < _timeManager.GetTime();
        }

        public int GetIncentivisedShareReward()
        {
            return _dataManager.MiscConfigDB.Items[0].IncentivisedShareReward;
        }

        public void EndShapshotShareIncentive()
        {
            _worldManager.SetLastSnapshotIncentivisedShareTime(_timeManager.GetTime());
        }

        /// <summary>
        /// Sets the last claim to now − interval, so last + interval equals now. Because of the
        /// strict comparison, IsSharingIncentiveActive becomes true as soon as GetTime returns a
        /// larger value.
        /// </summary>
        public void ForceIncentivisedShareRewardActive()
        {
            _worldManager.SetLastSnapshotIncentivisedShareTime(_timeManager.GetTime() - _dataManager.MiscConfigDB.Items[0].IncentivisedShareInterval);
        }

        public void ToggleIncentivisedShareRewardActive()
        {
            if (IsSharingIncentiveActive())
            {
                Debug.Log("Toggle share incentive: OFF");
                EndShapshotShareIncentive();
            } else
            {
                Debug.Log("Toggle share incentive: ON");
                ForceIncentivisedShareRewardActive();
            }
        }

        /// <summary>
        /// Closes the window first, then adds the reward to the SC currency.
        /// </summary>
        public void GiveSnapshotIncentive()
        {
            EndShapshotShareIncentive();
            _inventoryManager.ModifyCurrency(Currency.SC, GetIncentivisedShareReward());
        }

        private void CheckPhotoContents()
        {
            
        }
    }
}
