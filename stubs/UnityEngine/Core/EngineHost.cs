// Stand-in for the Unity engine's player loop: lifecycle messages, frames, coroutines, destruction and scene loads.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>Seconds of game time per frame.</summary>
        public static float FrameStep = 1f / 30f;

        /// <summary>The folder behind Application.persistentDataPath, chosen by the start.</summary>
        public static string PersistentDataPath = System.IO.Path.Combine(AppContext.BaseDirectory, "save");

        /// <summary>Prints only warnings, errors and exceptions when set.</summary>
        public static bool Quiet;

        public static bool QuitRequested { get; private set; }

        internal static Thread MainThread = Thread.CurrentThread;

        static readonly List<GameObject> _roots = new List<GameObject>();
        static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> _destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly ConcurrentQueue<Action> _posted = new ConcurrentQueue<Action>();
        static readonly Dictionary<string, SceneEntry> _scenes = new Dictionary<string, SceneEntry>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> _messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        static int _inBackground;
        static readonly Stack<List<MonoBehaviour>> _held = new Stack<List<MonoBehaviour>>();
        static SceneEntry _pendingScene;
        static AsyncOperation _pendingOperation;
        internal static Scene ActiveScene;

        class SceneEntry
        {
            public string Name;
            public int BuildIndex;
            public Action Build;
        }

        /// <summary>Destroys every object, forgets the scenes' state and restarts time (for a new run in the same process).</summary>
        public static void Reset()
        {
            foreach (GameObject root in _roots.ToArray())
            {
                DestroyNow(root);
            }
            _roots.Clear();
            _behaviours.Clear();
            _coroutines.Clear();
            _destroyQueue.Clear();
            Action ignored;
            while (_posted.TryDequeue(out ignored))
            {
            }
            _pendingScene = null;
            _pendingOperation = null;
            _held.Clear();
            ActiveScene = default(Scene);
            QuitRequested = false;
            MainThread = Thread.CurrentThread;
            Time.Reset();
            Input.Reset();
        }

        public static void RegisterScene(string name, int buildIndex, Action build)
        {
            _scenes[name] = new SceneEntry { Name = name, BuildIndex = buildIndex, Build = build };
        }

        /// <summary>Runs an action on the main thread at the start of the next frame. Thread-safe.</summary>
        public static void Post(Action action)
        {
            _posted.Enqueue(action);
        }

        /// <summary>
        /// Runs blocking work (a network request) on a worker thread. The next frame waits for it, so a
        /// reply that it posts arrives on the following frame however fast frames run.
        /// </summary>
        public static void RunInBackground(Action work)
        {
            Interlocked.Increment(ref _inBackground);
            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    work();
                }
                finally
                {
                    Interlocked.Decrement(ref _inBackground);
                }
            });
        }

        /// <summary>Whether a request is still out or its reply not yet handed to the main thread.</summary>
        public static bool Waiting
        {
            get { return Volatile.Read(ref _inBackground) > 0 || !_posted.IsEmpty; }
        }

        internal static AsyncOperation RequestScene(string name, int buildIndex)
        {
            SceneEntry entry = name != null
                ? (_scenes.ContainsKey(name) ? _scenes[name] : null)
                : _scenes.Values.FirstOrDefault(s => s.BuildIndex == buildIndex);
            if (entry == null)
            {
                Debug.LogError("Scene '" + (name ?? buildIndex.ToString()) + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            _pendingScene = entry;
            _pendingOperation = new AsyncOperation();
            _pendingOperation.progress = 0.9f;
            return _pendingOperation;
        }

        /// <summary>Loads a scene at once (the start's first scene, tests).</summary>
        public static void LoadSceneNow(string name)
        {
            RequestScene(name, -1);
            LoadPendingScene();
        }

        /// <summary>Runs one frame: posted actions, Start, trigger messages, Update, coroutines, LateUpdate, camera canvases placed, end of frame, destruction, scene load.</summary>
        public static void Frame()
        {
            // Unity never blocks a frame on other threads; here the frame first waits for
            // RunInBackground work to end, but stops waiting after 30 seconds of wall-clock time
            // and runs the frame anyway.
            DateTime giveUp = DateTime.UtcNow.AddSeconds(30);
            while (Volatile.Read(ref _inBackground) > 0 && DateTime.UtcNow < giveUp)
            {
                Thread.Sleep(1);
            }
            // Time is advanced by the fixed FrameStep rather than by the measured frame duration
            // that Unity uses, so game time does not depend on how fast frames run.
            Time.Advance(FrameStep);
            Input.BeginFrame();
            Action action;
            while (_posted.TryDequeue(out action))
            {
                Guard(action);
            }
            foreach (MonoBehaviour mb in _behaviours.ToArray())
            {
                if (!mb._started && !mb._destroyed && mb.isActiveAndEnabled)
                {
                    mb._started = true;
                    object result = Send(mb, "Start");
                    System.Collections.IEnumerator routine = result as System.Collections.IEnumerator;
                    if (routine != null && !mb._destroyed && mb.gameObject.activeInHierarchy)
                    {
                        mb.StartCoroutine(routine);
                    }
                }
            }
            // No FixedUpdate message is sent at all; Unity calls FixedUpdate zero or more times
            // per frame on its fixed timestep, ahead of the physics step and its trigger messages.
            Physics2D.StepTriggers();
            // Update and LateUpdate follow the order in which behaviours first awoke, and
            // DefaultExecutionOrder is not applied to them; Unity orders these calls by script
            // execution order.
            SendToStarted("Update");
            StepCoroutines(false);
            SendToStarted("LateUpdate");
            Canvas.FollowCameras();
            StepCoroutines(true);
            ProcessDestroyQueue();
            // Plain and asynchronous loads both finish at the end of the frame that asked for
            // them, and allowSceneActivation is never consulted; in Unity an asynchronous load
            // runs over later frames and waits at 0.9 progress while that flag is false.
            if (_pendingScene != null)
            {
                LoadPendingScene();
            }
            Input.EndFrame();
        }

        static void SendToStarted(string message)
        {
            foreach (MonoBehaviour mb in _behaviours.ToArray())
            {
                if (mb._started && !mb._destroyed && mb.isActiveAndEnabled)
                {
                    Send(mb, message);
                }
            }
        }

        /// <summary>
        /// Resumes the coroutines whose wait is over, each at most once; one that waits on another coroutine
        /// resumes in the same frame that the other ends, as in Unity.
        /// </summary>
        static void StepCoroutines(bool endOfFrame)
        {
            HashSet<Coroutine> stepped = new HashSet<Coroutine>();
            bool again = true;
            while (again)
            {
                again = false;
                foreach (Coroutine c in _coroutines.ToArray())
                {
                    if (c._done || c._owner._destroyed || stepped.Contains(c))
                    {
                        continue;
                    }
                    if (endOfFrame ? c.WaitsForEndOfFrame : (!c.WaitsForEndOfFrame && c.Ready(false)))
                    {
                        stepped.Add(c);
                        c.Step();
                        again = true;
                    }
                }
            }
            _coroutines.RemoveAll(c => c._done || c._owner._destroyed);
        }

        internal static void StartCoroutine(Coroutine coroutine)
        {
            _coroutines.Add(coroutine);
            coroutine.Step();
        }

        static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>Calls a Unity message (private or public) on a MonoBehaviour if its class declares it; logs an exception.</summary>
        internal static object Send(MonoBehaviour mb, string message, params object[] args)
        {
            MethodInfo method = Message(mb.GetType(), message, args.Length);
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(mb, args.Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return null;
        }

        static MethodInfo Message(Type type, string message, int argCount)
        {
            Dictionary<string, MethodInfo> table;
            if (!_messages.TryGetValue(type, out table))
            {
                table = new Dictionary<string, MethodInfo>();
                _messages[type] = table;
            }
            MethodInfo method;
            if (!table.TryGetValue(message, out method))
            {
                for (Type t = type; method == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == argCount && !m.IsGenericMethod);
                }
                table[message] = method;
            }
            return method;
        }

        /// <summary>
        /// Turns a root GameObject into an asset, like a prefab in a Unity project: outside every scene,
        /// never active itself, copied by Instantiate.
        /// </summary>
        public static void MakeAsset(GameObject go)
        {
            bool was = go.activeInHierarchy;
            go._asset = true;
            _roots.Remove(go);
            ActivationChanged(go, was);
        }

        internal static void AddRoot(GameObject go)
        {
            _roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go)
        {
            _roots.Remove(go);
        }

        internal static GameObject[] Roots()
        {
            return _roots.ToArray();
        }

        internal static IEnumerable<GameObject> ActiveGameObjects()
        {
            foreach (GameObject root in _roots.ToArray())
            {
                foreach (GameObject go in ActiveBelow(root))
                {
                    yield return go;
                }
            }
        }

        static IEnumerable<GameObject> ActiveBelow(GameObject go)
        {
            if (!go._activeSelf || go._destroyed)
            {
                yield break;
            }
            yield return go;
            foreach (Transform child in go._transform._children.ToArray())
            {
                foreach (GameObject below in ActiveBelow(child._gameObject))
                {
                    yield return below;
                }
            }
        }

        internal static IEnumerable<Object> ActiveObjects(Type type)
        {
            foreach (GameObject go in ActiveGameObjects())
            {
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                }
                foreach (Component c in go._components.ToArray())
                {
                    if (!c._destroyed && type.IsInstanceOfType(c))
                    {
                        yield return c;
                    }
                }
            }
        }

        static void Subtree(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go._transform._children)
            {
                Subtree(child._gameObject, into);
            }
        }

        internal static void ComponentAdded(Component component)
        {
            MonoBehaviour mb = component as MonoBehaviour;
            if (mb != null && component.gameObject.activeInHierarchy)
            {
                Activate(mb);
            }
        }

        /// <summary>Awake (once) and OnEnable for a behaviour that has become active; deferred while a scene is built.</summary>
        static void Activate(MonoBehaviour mb)
        {
            if (_held.Count > 0)
            {
                if (!_held.Peek().Contains(mb))
                {
                    _held.Peek().Add(mb);
                }
                return;
            }
            ActivateNow(mb);
        }

        static void ActivateNow(MonoBehaviour mb)
        {
            if (mb._destroyed || !mb.gameObject.activeInHierarchy)
            {
                return;
            }
            if (!mb._awoken)
            {
                mb._awoken = true;
                _behaviours.Add(mb);
                Send(mb, "Awake");
            }
            if (mb._enabled && !mb._onEnableCalled && !mb._destroyed && mb.gameObject.activeInHierarchy)
            {
                mb._onEnableCalled = true;
                Send(mb, "OnEnable");
            }
        }

        static void Deactivate(MonoBehaviour mb)
        {
            if (mb._onEnableCalled)
            {
                mb._onEnableCalled = false;
                Send(mb, "OnDisable");
            }
        }

        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            bool nowActive = go.activeInHierarchy;
            if (wasActive == nowActive)
            {
                return;
            }
            List<GameObject> objects = new List<GameObject>();
            Subtree(go, objects);
            foreach (GameObject o in objects)
            {
                foreach (Component c in o._components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null || mb._destroyed)
                    {
                        continue;
                    }
                    if (nowActive)
                    {
                        Activate(mb);
                    }
                    else
                    {
                        Deactivate(mb);
                        mb.StopAllCoroutines();
                    }
                }
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            MonoBehaviour mb = behaviour as MonoBehaviour;
            if (mb == null || mb._destroyed || !mb.gameObject.activeInHierarchy)
            {
                return;
            }
            if (mb._enabled)
            {
                Activate(mb);
            }
            else
            {
                Deactivate(mb);
            }
        }

        internal static RectTransform UpgradeToRectTransform(GameObject go)
        {
            Transform old = go._transform;
            RectTransform rect = new RectTransform();
            rect._gameObject = go;
            rect.CopyFrom(old);
            rect._parent = old._parent;
            if (old._parent != null)
            {
                int index = old._parent._children.IndexOf(old);
                old._parent._children[index] = rect;
            }
            foreach (Transform child in old._children)
            {
                child._parent = rect;
                rect._children.Add(child);
            }
            old._children.Clear();
            go._transform = rect;
            go._components[go._components.IndexOf(old)] = rect;
            old._destroyed = true;
            return rect;
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            _destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void ProcessDestroyQueue()
        {
            foreach (KeyValuePair<Object, float> entry in _destroyQueue.ToArray())
            {
                if (entry.Value <= Time.time)
                {
                    _destroyQueue.Remove(entry);
                    if (entry.Key)
                    {
                        DestroyNow(entry.Key);
                    }
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            GameObject go = obj as GameObject;
            if (go != null)
            {
                if (go._destroyed)
                {
                    return;
                }
                List<GameObject> objects = new List<GameObject>();
                Subtree(go, objects);
                foreach (GameObject o in objects)
                {
                    foreach (Component c in o._components.ToArray())
                    {
                        DestroyComponent(c);
                    }
                }
                if (go._transform._parent != null)
                {
                    go._transform._parent._children.RemoveAll(t => ReferenceEquals(t, go._transform));
                }
                else
                {
                    _roots.Remove(go);
                }
                foreach (GameObject o in objects)
                {
                    o._destroyed = true;
                }
                return;
            }
            Component component = obj as Component;
            if (component != null)
            {
                if (component is Transform)
                {
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    return;
                }
                DestroyComponent(component);
                component.gameObject._components.RemoveAll(c => ReferenceEquals(c, component));
                return;
            }
            obj._destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c._destroyed)
            {
                return;
            }
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                Deactivate(mb);
                mb.StopAllCoroutines();
                if (mb._awoken)
                {
                    Send(mb, "OnDestroy");
                }
                _behaviours.RemoveAll(b => ReferenceEquals(b, mb));
            }
            c._destroyed = true;
        }

        /// <summary>
        /// Holds back Awake and OnEnable of components that become active until the matching ReleaseAwake, which
        /// runs them ordered by [DefaultExecutionOrder], then creation order. A scene's build runs inside a hold;
        /// so does Zenject's copying of a prefab, which injects the copy before its Awake. A hold inside another
        /// (a prefab copied while another is injected) releases its own objects at its end.
        /// </summary>
        public static void HoldAwake()
        {
            _held.Push(new List<MonoBehaviour>());
        }

        public static void ReleaseAwake()
        {
            foreach (MonoBehaviour mb in _held.Pop().OrderBy(m => ExecutionOrder(m.GetType())).ToArray())
            {
                ActivateNow(mb);
            }
        }

        static void LoadPendingScene()
        {
            SceneEntry entry = _pendingScene;
            AsyncOperation operation = _pendingOperation;
            _pendingScene = null;
            _pendingOperation = null;
            foreach (GameObject root in _roots.ToArray())
            {
                if (!root._dontDestroyOnLoad)
                {
                    DestroyNow(root);
                }
            }
            ActiveScene = new Scene(entry.Name, entry.BuildIndex);
            HoldAwake();
            try
            {
                entry.Build();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                ReleaseAwake();
            }
            SceneManager.RaiseSceneLoaded(ActiveScene);
            if (operation != null)
            {
                operation.isDone = true;
            }
        }

        static int ExecutionOrder(Type type)
        {
            DefaultExecutionOrder order = (DefaultExecutionOrder)Attribute.GetCustomAttribute(type, typeof(DefaultExecutionOrder), true);
            return order != null ? order.order : 0;
        }

        /// <summary>Sends OnApplicationPause(paused) to every active behaviour, as the OS does when the app goes to the background.</summary>
        public static void SendApplicationPause(bool paused)
        {
            foreach (MonoBehaviour mb in _behaviours.ToArray())
            {
                if (!mb._destroyed && mb.isActiveAndEnabled)
                {
                    Send(mb, "OnApplicationPause", paused);
                }
            }
        }

        internal static void Quit()
        {
            if (QuitRequested)
            {
                return;
            }
            QuitRequested = true;
            // Only OnApplicationQuit is sent and every object stays alive and enabled, whereas
            // Unity then disables and destroys the objects, sending OnDisable and OnDestroy, as
            // the player shuts down.
            foreach (MonoBehaviour mb in _behaviours.ToArray())
            {
                if (!mb._destroyed)
                {
                    Send(mb, "OnApplicationQuit");
                }
            }
        }

        /// <summary>
        /// The object at a slash-separated path of names from a root, active or not (for the start's commands). A step
        /// Name[N] takes the N-th object of that name among its siblings (from 0); a plain Name, the first through which
        /// the rest of the path leads.
        /// </summary>
        public static GameObject FindPath(string path)
        {
            Transform found = Find(_roots.Select(r => r._transform), path.Trim('/').Split('/'), 0);
            return found != null ? found._gameObject : null;
        }

        static Transform Find(IEnumerable<Transform> level, string[] steps, int step)
        {
            string name = steps[step];
            int index = -1;
            int bracket = name.LastIndexOf('[');
            if (bracket > 0 && name.EndsWith("]") && int.TryParse(name.Substring(bracket + 1, name.Length - bracket - 2), out index))
            {
                name = name.Substring(0, bracket);
            }
            List<Transform> named = level.Where(t => t.name == name).ToList();
            foreach (Transform t in index < 0 ? named : named.Skip(index).Take(1))
            {
                Transform found = step == steps.Length - 1 ? t : Find(t._children.ToArray(), steps, step + 1);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>The path step that names an object: its name, with [N] where its siblings share the name.</summary>
        public static string PathStep(Transform t)
        {
            List<Transform> named = (t._parent != null ? t._parent._children : _roots.Select(r => r._transform))
                .Where(s => s.name == t.name).ToList();
            return named.Count > 1 ? t.name + "[" + named.IndexOf(t) + "]" : t.name;
        }
    }
}
