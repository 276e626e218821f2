// Stand-in for Zenject 5 (DiContainer, its binding chain, [Inject], ZenjectException): a small container that builds and injects by reflection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field)]
    public class InjectAttribute : Attribute
    {
        /// <summary>
        /// This stub's [Inject] carries only an Id, while Zenject's also has Optional and Source,
        /// so here every injected member must resolve or the injection throws, and the lookup
        /// always reaches into the parents.
        /// </summary>
        public object Id { get; set; }
    }

    /// <summary>One binding and its fluent chain (Bind, BindInstance and BindFactory all return it).</summary>
    public class Binder
    {
        internal Type Contract;
        internal Type Concrete;
        internal object Id;
        internal bool HasInstance;
        internal object Instance;
        internal bool FromPrefab;
        internal Object Prefab;
        internal bool NewGameObject;
        internal string GameObjectName;
        internal Transform Parent;
        internal bool Single;
        internal bool IsNonLazy;
        internal Type FactoryProduct;
        readonly DiContainer _container;

        internal Binder(DiContainer container, Type contract)
        {
            _container = container;
            Contract = contract;
        }

        public Binder To<TConcrete>()
        {
            // Zenject throws at bind time when the concrete type does not derive from the
            // contract, but this stub takes any type, so a mismatch shows up only when the built
            // object is cast or assigned on resolve.
            Concrete = typeof(TConcrete);
            return this;
        }

        public Binder FromNew()
        {
            return this;
        }

        public Binder FromInstance(object instance)
        {
            HasInstance = true;
            Instance = instance;
            _container.QueueForInject(instance);
            return this;
        }

        public Binder FromComponentInNewPrefab(Object prefab)
        {
            FromPrefab = true;
            Prefab = prefab;
            return this;
        }

        public Binder FromNewComponentOnNewGameObject()
        {
            NewGameObject = true;
            return this;
        }

        public Binder WithGameObjectName(string gameObjectName)
        {
            GameObjectName = gameObjectName;
            return this;
        }

        public Binder UnderTransform(Transform parent)
        {
            Parent = parent;
            return this;
        }

        public Binder WithId(object id)
        {
            Id = id;
            return this;
        }

        public Binder AsSingle()
        {
            Single = true;
            return this;
        }

        public Binder NonLazy()
        {
            IsNonLazy = true;
            return this;
        }
    }

    public class DiContainer
    {
        class Plan
        {
            public ConstructorInfo Constructor;
            public List<MemberInfo> Members = new List<MemberInfo>();
            public List<MethodInfo> Methods = new List<MethodInfo>();
        }

        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, Plan> _plans = new Dictionary<Type, Plan>();
        static readonly ConditionalWeakTable<object, object> _injected = new ConditionalWeakTable<object, object>();

        readonly DiContainer _parent;
        readonly List<Binder> _bindings = new List<Binder>();
        readonly Dictionary<Type, object> _singletons = new Dictionary<Type, object>();
        readonly HashSet<Type> _building = new HashSet<Type>();
        readonly List<object> _injectQueue = new List<object>();
        internal readonly TickableManager Ticker;

        /// <summary>Where new GameObjects go when a binding names no parent (the ProjectContext keeps its own under itself).</summary>
        internal Transform DefaultParent;

        /// <summary>
        /// This constructor is internal, so only this stub's own code makes containers, whereas
        /// Zenject's DiContainer has public constructors.
        /// </summary>
        internal DiContainer(DiContainer parent)
        {
            _parent = parent;
            Ticker = new TickableManager(this);
            BindInstance(this);
            BindInstance(Ticker);
        }

        public Binder Bind<TContract>()
        {
            Binder binder = new Binder(this, typeof(TContract));
            _bindings.Add(binder);
            return binder;
        }

        public Binder BindInstance<TContract>(TContract instance)
        {
            return Bind<TContract>().FromInstance(instance);
        }

        public Binder BindFactory<TValue, TFactory>() where TFactory : Factory<TValue>
        {
            Binder binder = Bind<TFactory>();
            binder.FactoryProduct = typeof(TValue);
            return binder;
        }

        internal void QueueForInject(object instance)
        {
            _injectQueue.Add(instance);
        }

        /// <summary>After the installs: the bound instances not injected yet, the ITickables, then the NonLazy bindings.</summary>
        internal void ResolveRoots()
        {
            foreach (object instance in _injectQueue.ToArray())
            {
                Inject(instance);
            }
            _injectQueue.Clear();
            Ticker.Initialize();
            foreach (Binder binder in _bindings.ToArray())
            {
                if (binder.IsNonLazy)
                {
                    Provide(binder);
                }
            }
        }

        public TContract Resolve<TContract>()
        {
            return (TContract)Resolve(typeof(TContract), null, null);
        }

        /// <summary>
        /// Zenject also fills a requested List&lt;T&gt; from all the bindings of T, but this stub
        /// treats List&lt;T&gt; as an ordinary contract, so it resolves only through a binding made
        /// for List&lt;T&gt; itself.
        /// </summary>
        internal object Resolve(Type type, object id, Type requester)
        {
            for (DiContainer c = this; c != null; c = c._parent)
            {
                List<Binder> matches = c._bindings.Where(b => b.Contract == type && Equals(b.Id, id)).ToList();
                if (matches.Count > 1)
                {
                    throw new ZenjectException("Found multiple bindings of " + Describe(type, id) + " while injecting " + requester);
                }
                if (matches.Count == 1)
                {
                    return c.Provide(matches[0]);
                }
            }
            throw new ZenjectException("Unable to resolve " + Describe(type, id) + " while injecting " + requester + ": no binding in this container or its parents");
        }

        internal List<T> ResolveAllLocal<T>()
        {
            return _bindings.Where(b => b.Contract == typeof(T)).Select(b => (T)Provide(b)).ToList();
        }

        static string Describe(Type type, object id)
        {
            return "type '" + type + "'" + (id != null ? " with id '" + id + "'" : "");
        }

        object Provide(Binder binder)
        {
            if (binder.HasInstance)
            {
                Inject(binder.Instance);
                return binder.Instance;
            }
            Type concrete = binder.Concrete ?? binder.Contract;
            bool cached = binder.Single || binder.FactoryProduct != null;
            object result;
            if (cached && _singletons.TryGetValue(concrete, out result))
            {
                return result;
            }
            if (!_building.Add(concrete))
            {
                throw new ZenjectException("Circular dependency: '" + concrete + "' is needed by a constructor while it is being built");
            }
            try
            {
                if (binder.FactoryProduct != null)
                {
                    result = Construct(concrete);
                }
                else if (binder.NewGameObject)
                {
                    result = NewComponentOnNewGameObject(binder, concrete, cached);
                }
                else if (binder.FromPrefab)
                {
                    result = InstantiatePrefab(binder, concrete);
                }
                else
                {
                    result = Construct(concrete);
                }
            }
            finally
            {
                _building.Remove(concrete);
            }
            if (cached)
            {
                _singletons[concrete] = result;
            }
            if (binder.FactoryProduct != null)
            {
                ((IFactorySetup)result).Setup(() => CreateProduct(binder));
            }
            Inject(result);
            return result;
        }

        object CreateProduct(Binder binder)
        {
            if (binder.FromPrefab)
            {
                return InstantiatePrefab(binder, binder.FactoryProduct);
            }
            object product = Construct(binder.FactoryProduct);
            Inject(product);
            return product;
        }

        object NewComponentOnNewGameObject(Binder binder, Type concrete, bool cached)
        {
            GameObject go = new GameObject(binder.GameObjectName ?? concrete.Name);
            go.SetActive(false);
            Transform parent = binder.Parent ?? DefaultParent;
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            Component component = go.AddComponent(concrete);
            if (cached)
            {
                _singletons[concrete] = component;
            }
            Inject(component);
            go.SetActive(true);
            return component;
        }

        /// <summary>Copies the prefab with Awake held back, injects every MonoBehaviour of the copy, then lets Awake run.</summary>
        object InstantiatePrefab(Binder binder, Type resultType)
        {
            if (binder.Prefab == null)
            {
                throw new ZenjectException("Cannot create '" + resultType + "' for " + binder.Contract + ": the prefab given to FromComponentInNewPrefab is null");
            }
            GameObject prefab = binder.Prefab as GameObject ?? ((Component)binder.Prefab).gameObject;
            Transform parent = binder.Parent ?? DefaultParent;
            GameObject copy;
            EngineHost.HoldAwake();
            try
            {
                copy = parent != null ? Object.Instantiate(prefab, parent) : Object.Instantiate(prefab);
                if (binder.GameObjectName != null)
                {
                    copy.name = binder.GameObjectName;
                }
                InjectGameObject(copy);
            }
            finally
            {
                EngineHost.ReleaseAwake();
            }
            Component result = copy.GetComponentsInChildren<Component>(true).FirstOrDefault(c => resultType.IsInstanceOfType(c));
            if (result == null)
            {
                throw new ZenjectException("The prefab '" + prefab.name + "' has no component of type '" + resultType + "'");
            }
            return result;
        }

        internal void InjectGameObject(GameObject go)
        {
            foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (!(mb is SceneContext) && !(mb is ProjectContext))
                {
                    Inject(mb);
                }
            }
        }

        object Construct(Type type)
        {
            ConstructorInfo constructor = GetPlan(type).Constructor;
            if (constructor == null || type.IsAbstract)
            {
                throw new ZenjectException("Cannot create '" + type + "': it is abstract or has no constructor");
            }
            object[] args = constructor.GetParameters().Select(p => ResolveParameter(p, type)).ToArray();
            return Call(() => constructor.Invoke(args));
        }

        /// <summary>Fills the [Inject] fields and properties, then calls the [Inject] methods, base classes first. Each object once.</summary>
        internal void Inject(object target)
        {
            object ignored;
            if (target == null || _injected.TryGetValue(target, out ignored))
            {
                return;
            }
            _injected.Add(target, null);
            Type type = target.GetType();
            Plan plan = GetPlan(type);
            foreach (MemberInfo member in plan.Members)
            {
                InjectAttribute inject = member.GetCustomAttribute<InjectAttribute>();
                FieldInfo field = member as FieldInfo;
                if (field != null)
                {
                    field.SetValue(target, Resolve(field.FieldType, inject.Id, type));
                }
                else
                {
                    PropertyInfo property = (PropertyInfo)member;
                    property.SetValue(target, Resolve(property.PropertyType, inject.Id, type));
                }
            }
            foreach (MethodInfo method in plan.Methods)
            {
                object[] args = method.GetParameters().Select(p => ResolveParameter(p, type)).ToArray();
                Call(() => method.Invoke(target, args));
            }
        }

        object ResolveParameter(ParameterInfo parameter, Type requester)
        {
            InjectAttribute inject = parameter.GetCustomAttribute<InjectAttribute>();
            return Resolve(parameter.ParameterType, inject != null ? inject.Id : null, requester);
        }

        static object Call(Func<object> call)
        {
            try
            {
                return call();
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        static Plan GetPlan(Type type)
        {
            Plan plan;
            if (_plans.TryGetValue(type, out plan))
            {
                return plan;
            }
            plan = new Plan();
            ConstructorInfo[] constructors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public);
            if (constructors.Length == 0)
            {
                constructors = type.GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic);
            }
            plan.Constructor = constructors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute)))
                ?? constructors.OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            foreach (Type t in chain)
            {
                plan.Members.AddRange(t.GetFields(Declared).Where(f => f.IsDefined(typeof(InjectAttribute))));
                plan.Members.AddRange(t.GetProperties(Declared).Where(p => p.IsDefined(typeof(InjectAttribute))));
            }
            foreach (Type t in chain)
            {
                plan.Methods.AddRange(t.GetMethods(Declared).Where(m => m.IsDefined(typeof(InjectAttribute))));
            }
            _plans[type] = plan;
            return plan;
        }
    }
}
