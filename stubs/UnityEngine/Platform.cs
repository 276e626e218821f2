// Stand-in for UnityEngine's device side: Screen, SystemInfo, PlayerPrefs (a file in the persistent folder), UnityException and the Android JNI bridge.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Screen
    {
        // A portrait phone.
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
        /// <summary>
        /// This stub gives the whole fixed screen with no inset, while Unity gives the device's
        /// actual safe area, which can exclude notches and rounded corners.
        /// </summary>
        public static Rect safeArea { get { return new Rect(0f, 0f, width, height); } }
    }

    public static class SystemInfo
    {
        private static string _id;
        private static string _idFolder;

        // A GUID kept in the persistent folder, so it stays the same for that folder.
        public static string deviceUniqueIdentifier
        {
            get
            {
                string folder = Application.persistentDataPath;
                if (_id == null || _idFolder != folder)
                {
                    string path = Path.Combine(folder, "device-id.txt");
                    _id = File.Exists(path) ? File.ReadAllText(path).Trim() : "";
                    if (_id.Length == 0)
                    {
                        _id = Guid.NewGuid().ToString("N");
                        Directory.CreateDirectory(folder);
                        File.WriteAllText(path, _id);
                    }
                    _idFolder = folder;
                }
                return _id;
            }
        }
    }

    // Kept in PlayerPrefs.json under Application.persistentDataPath: read on first use, written on
    // every change and on Save.
    public static class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, int> Ints = new Dictionary<string, int>();
            public Dictionary<string, float> Floats = new Dictionary<string, float>();
        }

        private static readonly object Lock = new object();
        private static Store _store;
        private static string _storePath;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        private static Store Data
        {
            get
            {
                string path = FilePath;
                if (_store == null || _storePath != path)
                {
                    _store = File.Exists(path) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(path)) ?? new Store() : new Store();
                    _storePath = path;
                }
                return _store;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            lock (Lock)
            {
                int value;
                return Data.Ints.TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        public static void SetInt(string key, int value)
        {
            lock (Lock)
            {
                Data.Floats.Remove(key);
                Data.Ints[key] = value;
                Write();
            }
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            lock (Lock)
            {
                float value;
                return Data.Floats.TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        public static void SetFloat(string key, float value)
        {
            lock (Lock)
            {
                Data.Ints.Remove(key);
                Data.Floats[key] = value;
                Write();
            }
        }

        public static void Save()
        {
            lock (Lock)
            {
                Write();
            }
        }

        private static void Write()
        {
            Store data = Data;
            Directory.CreateDirectory(Path.GetDirectoryName(_storePath));
            File.WriteAllText(_storePath, JsonConvert.SerializeObject(data, Formatting.Indented));
        }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }

    // Java calls exist only on Android; here they are logged and answer default values, or a Java object that is
    // asked for (an activity, an intent) as another such stand-in named after the call.
    public class AndroidJavaObject : IDisposable
    {
        protected readonly string ClassName;

        public AndroidJavaObject(string className, params object[] args)
        {
            ClassName = className;
        }

        public void Call(string methodName, params object[] args)
        {
            Debug.Log("AndroidJavaObject: no Java here, " + ClassName + "." + methodName + " not run");
        }

        public T Call<T>(string methodName, params object[] args)
        {
            Call(methodName, args);
            return Answer<T>(methodName);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            Call(methodName, args);
            return Answer<T>(methodName);
        }

        public T GetStatic<T>(string fieldName)
        {
            Call(fieldName);
            return Answer<T>(fieldName);
        }

        T Answer<T>(string memberName)
        {
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(ClassName + "." + memberName) : default(T);
        }

        /// <summary>
        /// Nothing is held here, so there is nothing to release, while Unity's Dispose frees the
        /// underlying Java object reference.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
