/*
 * Captures every error and exception that Unity logs and stores it in an ErrorInstance. For each
 * one it shows a localized alert, marks the save data invalid and sends a report to the platform
 * server. Log callbacks that arrive on other threads are queued and replayed in Update on the
 * thread that ran OnEnable, so dialogues and persistence calls stay on that thread. Dismissing the
 * alert runs OnErrorHandle, which sets a PlayerPrefs flag, destroys the Zenject project context
 * and reloads scene 0. A cursor, errorToDisplayCount, lets a viewer dialogue step forward and back
 * through the stored errors, wrapping at both ends. Remote errors that carry an action are shown
 * as alerts whose dismissal runs that action.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using CatCafe.UI;
using UPlatform;
using CatCafe.Injection;
using CatCafe.Data;
using CatCafe.Instances;
using System.Linq;
using CatCafe.Enums;
using CatCafe.Events;

namespace CatCafe.Managers
{
    public class ErrorHandlerManager : MonoBehaviour
    {

        private ModalDialogueManager _modalManager;
        private GlobalSettings _globalSettings;
        private WorldManager _worldManager;
        private PersistenceManager _persistenceManager;
        private PlatformServer<WorldInstance, CatCafePublicData> _platformServer;
        private LogHandlerManager _logHandlerManager;
        private RemoteErrorHandler _remoteErrorHandler;
        private DeviceManager _deviceManager;
        private LocalizationManager _localizationManager;

        /// <summary>
        /// Callback attached to every error alert. OnEnable sets it to OnErrorHandle, so dismissing
        /// an error alert restarts the game unless other code replaces this delegate.
        /// </summary>
        public OnDialogueDismissedHandler OnErrorHasOccured;

        /// <summary>
        /// Stored error history. SaveState, LoadState and InitialiseState create it when it is
        /// missing, and Initialise loads it. The display and logging methods use it without a null
        /// check.
        /// </summary>
        private ErrorInstance _errorInstance;

        /// <summary>
        /// Index of the error shown in the viewer, where -1 means none is selected. From -1, a
        /// forward step shows index 0 and a backward step wraps to the last error.
        /// </summary>
        int errorToDisplayCount = -1;

        /// <summary>
        /// Id of the thread that ran OnEnable. HandleLogCallback compares the current thread with
        /// it to decide whether to defer work.
        /// </summary>
        private int _mainThreadId;
        /// <summary>
        /// Holds log callbacks raised off the main thread until Update drains them, in arrival
        /// order.
        /// </summary>
        private readonly System.Collections.Concurrent.ConcurrentQueue<System.Action> _pendingLogs = new System.Collections.Concurrent.ConcurrentQueue<System.Action>();

        [Zenject.Inject]
        private void Initialise(ModalDialogueManager modalManager, GlobalSettings globalSettings, WorldManager worldManager, PersistenceManager persistenceManager, PlatformServer<WorldInstance, CatCafePublicData> platformServer, LogHandlerManager logHandlerManager, RemoteErrorHandler remoteErrorHandler, DeviceManager deviceManager, LocalizationManager localizationManager)
        {

            _modalManager = modalManager;
            _globalSettings = globalSettings;
            _worldManager = worldManager;
            _persistenceManager = persistenceManager;
            _platformServer = platformServer;
            _logHandlerManager = logHandlerManager;
            _remoteErrorHandler = remoteErrorHandler;
            _deviceManager = deviceManager;
            _localizationManager = localizationManager;

            // Removed again in OnDestroy.
            _remoteErrorHandler.OnErrorWithAction += _remoteErrorHandler_OnErrorWithAction;

            // Loads the persisted error history before any new error can be recorded. LoadState
            // creates the ErrorInstance first if needed.
            LoadState();

            errorToDisplayCount = -1;
        }

        private void _remoteErrorHandler_OnErrorWithAction(object sender, RemoteErrorWithActionEventArgs e)
        {
            // The accepted flag is ignored, so the remote error's action runs however the alert is
            // closed.
            _modalManager.CreateAlertDialogue(e.ErrorTitle, e.ErrorDescription, (bool accepted) =>
            {
                e.OnHandledAction();
            });
        }

        private void OnDestroy()
        {
            _remoteErrorHandler.OnErrorWithAction -= _remoteErrorHandler_OnErrorWithAction;
            Application.logMessageReceivedThreaded -= HandleLogCallback;
        }

        /// <summary>Save state.</summary>
        public bool SaveState()
        {
            if (_errorInstance == null)
                InitialiseState();

            return _errorInstance.SaveState();
        }

        /// <summary>Load state.</summary>
        public bool LoadState()
        {
            if (_errorInstance == null)
                InitialiseState();

            return _errorInstance.LoadState();
        }

        /// <summary>Initialise state.</summary>
        public void InitialiseState()
        {
            _errorInstance = new ErrorInstance();
        }

        public void DisplayLatestError()
        {
            // Shows the condition and stack trace of the newest stored error, or a placeholder
            // when GetLatestError returns null.
            ErrorHolder error = _errorInstance.GetLatestError();
            if (error != null)
            {
                _modalManager.CreateNotificationDialogue("Error Log", error.Condition + ": trace: " + error.StackTrace, false, null, "");
            }
            else
            {
                _modalManager.CreateNotificationDialogue("Error Log", "No error data available", false, null, "");
            }
        }

        /// <summary>
        /// Moves the cursor and wraps it at both ends. With 3 errors: from -1, next gives 0; from
        /// 0, previous gives -1, which wraps to 2; from 2, next gives 3, which wraps to 0.
        /// </summary>
        public void DisplayError(bool next)
        {
            if (next)
            {
                errorToDisplayCount++;
            }
            else
            {
                errorToDisplayCount--;
            }

            if (errorToDisplayCount < 0)
            {
                errorToDisplayCount = _errorInstance.Errors.Count - 1;
            }

            if (errorToDisplayCount == _errorInstance.Errors.Count)
            {
                errorToDisplayCount = 0;
            }

            // When GetErrorForIndex returns null, a placeholder dialogue with no close callback is
            // shown instead.
            ErrorHolder error = _errorInstance.GetErrorForIndex(errorToDisplayCount);
            if (error != null)
            {
                // The title carries the cursor index. Closing the dialogue routes through
                // OnDisplayedErrors, which can reset the cursor.
                _modalManager.CreateErrorViewerDialogue("Error Log: " + errorToDisplayCount, error.Condition + ": trace: " + error.StackTrace, true, OnDisplayedErrors);
            }
            else
            {
                _modalManager.CreateErrorViewerDialogue("Error Log", "No error data available", true, null);
            }
        }

        void OnEnable()
        {
            // Records this thread as the one allowed to show dialogues from log callbacks.
            _mainThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
            // logMessageReceivedThreaded can fire on whichever thread logged, which is why
            // HandleLogCallback checks the thread.
            Application.logMessageReceivedThreaded += HandleLogCallback;
            OnErrorHasOccured = OnErrorHandle;
        }

        private void Update()
        {
            System.Action pending;
            // Runs each deferred callback on the main thread. Those calls now match _mainThreadId
            // and are processed normally.
            while (_pendingLogs.TryDequeue(out pending))
                pending();
        }

        public void OnErrorHandle(bool accepted)
        {
            // Stores a flag in PlayerPrefs, so it survives the scene reload.
            PlayerPrefs.SetInt("ErrorOccured", 1);
            // Destroying the ProjectContext object removes the Zenject-bound services that persist
            // across scenes, so scene 0 starts with a new container.
            Destroy(Zenject.ProjectContext.Instance.gameObject);
            // Unsubscribed before the reload so that errors logged during teardown do not open
            // further alerts.
            Application.logMessageReceivedThreaded -= HandleLogCallback;
            SceneManager.LoadScene(0);


        }

        public void OnDisplayedErrors(bool accepted)
        {
            // Only a dismissal with accepted false resets the cursor; an accepted dismissal keeps
            // the current position.
            if (accepted == false)
            {
                errorToDisplayCount = -1;
            }
        }

        void HandleLogCallback(string condition, string stackTrace, LogType type)
        {
            if (System.Threading.Thread.CurrentThread.ManagedThreadId != _mainThreadId)
            {
                // Re-enqueues the same arguments and returns. Update replays the call on the main
                // thread.
                _pendingLogs.Enqueue(() => HandleLogCallback(condition, stackTrace, type));
                return;
            }

            string errorDescription;
            // Detailed mode shows the raw log condition to the player; otherwise a generic
            // localized text is shown.
            if (_globalSettings.ShowDetailedErrors)
            { 
                errorDescription = condition;
            }
            else
            {
                errorDescription = _localizationManager.GetString("ERROR_DESC");
            }

            switch (type)
            {
                case LogType.Error:
                    // This exact profiler message returns early, so it is not logged again,
                    // recorded, alerted or reported.
                    if (condition == "Non matching Profiler.EndSample (BeginSample and EndSample count must match): ProfileBlock.Dispose()")
                    {
                        //We don't care about this warning
                        return;
                    }

                    // Debug.LogFormat logs at LogType.Log. That re-enters this callback, but the
                    // Log type matches no case below, so nothing recurses.
                    Debug.LogFormat("ERROR: {0}\nStack:{1}", condition, stackTrace);

                    break;
                case LogType.Exception:
                    Debug.LogFormat("EXCEPTION: {0}\nStack:{1}", condition, stackTrace);
                    break;
            }

            switch (type)
            {
                case LogType.Error:
                case LogType.Exception:

                    // Records the error, moves the viewer cursor to it and persists the history
                    // before showing anything.
                    ErrorHolder newError = new ErrorHolder(stackTrace, condition, type);

                    _errorInstance.AddErrorLog(newError);
                    errorToDisplayCount = _errorInstance.Errors.Count - 1;
                    SaveState();

                    _modalManager.CreateAlertDialogue(_localizationManager.GetString("ERROR_TITLE"), errorDescription, OnErrorHasOccured);
                    // Marking the data invalid stops PersistenceManager.SaveGame from saving until
                    // the data is made valid again.
                    _persistenceManager.DataValid = false;

                    // The report carries the message, trace, platform, serialized world, collected
                    // console logs and build version.
                    ErrorLog errorLog = new ErrorLog()
                    {
                        msg = condition,
                        trace = stackTrace,
                        android = _platformServer.IsAndroid(),
                        userdata = JsonUtility.ToJson(_worldManager.WorldInstance),
                        console = _logHandlerManager.GetLogs(),
                        build = _deviceManager.GetVersion()
                    };

                    _platformServer.LogError(errorLog);

                    break;
                case LogType.Assert:
                    //Pass
                    break;
                case LogType.Warning:
                    //Pass
                    break;
                default:
                    break;
            }
        }
    }

}
