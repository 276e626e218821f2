// Stand-in for Zenject 5's MonoInstaller, ProjectContext and SceneContext: install the bindings, inject the scene before its Awake, tick.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenject
{
    public class MonoInstaller : MonoBehaviour
    {
        internal DiContainer _container;

        protected DiContainer Container
        {
            get { return _container; }
        }

        public virtual void InstallBindings()
        {
        }
    }

    public class MonoInstaller<TDerived> : MonoInstaller where TDerived : MonoInstaller<TDerived>
    {
    }

    /// <summary>
    /// The project container (parent of every scene container). Built on first access from the inactive GameObject that
    /// PrefabFactory returns (it carries the project's installers); it lives across scene loads until destroyed.
    /// </summary>
    public class ProjectContext : MonoBehaviour
    {
        public static Func<GameObject> PrefabFactory;

        static ProjectContext _instance;
        DiContainer _container;

        public static ProjectContext Instance
        {
            get
            {
                if (_instance == null)
                {
                    GameObject go = PrefabFactory != null ? PrefabFactory() : null;
                    if (go == null)
                    {
                        go = new GameObject("ProjectContext");
                        go.SetActive(false);
                    }
                    ProjectContext context = go.GetComponent<ProjectContext>();
                    _instance = context != null ? context : go.AddComponent<ProjectContext>();
                    _instance.Install();
                }
                return _instance;
            }
        }

        internal DiContainer Container
        {
            get { return _container; }
        }

        void Install()
        {
            _container = new DiContainer(null);
            _container.DefaultParent = transform;
            foreach (MonoInstaller installer in GetComponents<MonoInstaller>())
            {
                installer._container = _container;
                installer.InstallBindings();
            }
            DontDestroyOnLoad(gameObject);
            _container.InjectGameObject(gameObject);
            _container.ResolveRoots();
            gameObject.SetActive(true);
        }

        void Update()
        {
            if (_container != null)
            {
                _container.Ticker.Update();
            }
        }
    }

    /// <summary>Runs first in a loaded scene: installs its installers into a child of the project container and injects the scene.</summary>
    [DefaultExecutionOrder(-9999)]
    public class SceneContext : MonoBehaviour
    {
        public List<MonoInstaller> Installers = new List<MonoInstaller>();

        DiContainer _container;

        public DiContainer Container
        {
            get { return _container; }
        }

        void Awake()
        {
            _container = new DiContainer(ProjectContext.Instance.Container);
            foreach (MonoInstaller installer in Installers)
            {
                installer._container = _container;
                installer.InstallBindings();
            }
            foreach (GameObject root in EngineHost.Roots())
            {
                if (!root._dontDestroyOnLoad)
                {
                    _container.InjectGameObject(root);
                }
            }
            _container.ResolveRoots();
        }

        void Update()
        {
            if (_container != null)
            {
                _container.Ticker.Update();
            }
        }
    }
}
