// Stand-in for the Unity engine: Input, fed by the start (keys and the pointer), one frame at a time.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> _up = new HashSet<KeyCode>();
        static readonly Queue<KeyValuePair<KeyCode, bool>> _queued = new Queue<KeyValuePair<KeyCode, bool>>();

        public static bool multiTouchEnabled { get; set; } = true;

        public static Vector3 mousePosition { get; set; }

        /// <summary>Queues a key (or mouse button) going down or up; it takes effect at the start of the next frame.</summary>
        public static void Queue(KeyCode key, bool down)
        {
            _queued.Enqueue(new KeyValuePair<KeyCode, bool>(key, down));
        }

        internal static void BeginFrame()
        {
            // One change per key per frame, so that a press and a release land in different frames.
            HashSet<KeyCode> changed = new HashSet<KeyCode>();
            while (_queued.Count > 0 && !changed.Contains(_queued.Peek().Key))
            {
                KeyValuePair<KeyCode, bool> e = _queued.Dequeue();
                changed.Add(e.Key);
                if (e.Value && _held.Add(e.Key))
                {
                    _down.Add(e.Key);
                }
                else if (!e.Value && _held.Remove(e.Key))
                {
                    _up.Add(e.Key);
                }
            }
        }

        internal static void EndFrame()
        {
            _down.Clear();
            _up.Clear();
        }

        internal static void Reset()
        {
            _held.Clear();
            _down.Clear();
            _up.Clear();
            _queued.Clear();
        }

        public static bool GetKey(KeyCode key)
        {
            return _held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return _down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return _up.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return GetKey(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return GetKeyDown(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return GetKeyUp(KeyCode.Mouse0 + button);
        }
    }
}
