// Stand-in for the Unity engine: SceneManagement (scenes are built in code by builders the start registers).
using System;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public Scene(string name, int buildIndex) : this()
        {
            this.name = name;
            this.buildIndex = buildIndex;
        }

        public string name { get; private set; }

        public int buildIndex { get; private set; }

        public bool IsValid()
        {
            return name != null;
        }
    }

    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene()
        {
            return EngineHost.ActiveScene;
        }

        public static void LoadScene(string sceneName)
        {
            EngineHost.RequestScene(sceneName, -1);
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            EngineHost.RequestScene(null, sceneBuildIndex);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return EngineHost.RequestScene(sceneName, -1);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            return EngineHost.RequestScene(null, sceneBuildIndex);
        }

        internal static void RaiseSceneLoaded(Scene scene)
        {
            if (sceneLoaded != null)
            {
                // The mode passed is always Single in this stub, because no load here takes a
                // mode; Unity passes the mode the scene was actually loaded with.
                sceneLoaded(scene, LoadSceneMode.Single);
            }
        }
    }
}
