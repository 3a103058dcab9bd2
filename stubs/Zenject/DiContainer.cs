// Stand-in for Zenject (dependency injection): container, bindings, [Inject], installers and the scene run.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field)]
    public class InjectAttribute : Attribute
    {
        public object Id { get; set; }
        public bool Optional { get; set; }
    }

    public interface IInitializable
    {
        void Initialize();
    }

    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message)
        {
        }
    }

    public abstract class MonoInstaller : MonoBehaviour
    {
        public DiContainer Container { get; internal set; }

        public virtual void InstallBindings()
        {
        }
    }

    public class Binding
    {
        internal DiContainer Container;
        internal Type Contract, Concrete;
        internal object Id, SingleId, Instance;
        internal bool HasInstance, IsSingle, IsNonLazy;
        internal Func<Type, bool> Condition = _ => true;
    }

    public class Binding<TContract> : Binding
    {
        public Binding<TContract> WithId(object id) => Set(() => Id = id);
        public Binding<TContract> To<TConcrete>() where TConcrete : TContract => Set(() => Concrete = typeof(TConcrete));
        public Binding<TContract> ToSelf() => this;
        public Binding<TContract> FromInstance(TContract instance) => Set(() => (Instance, HasInstance) = (instance, true));
        public Binding<TContract> AsSingle(object id = null) => Set(() => (IsSingle, SingleId) = (true, id));
        public Binding<TContract> NonLazy() => Set(() => IsNonLazy = true);
        public Binding<TContract> WhenInjectedInto<T>() => Set(() => Condition = t => t != null && typeof(T).IsAssignableFrom(t));
        public Binding<TContract> WhenNotInjectedInto<T>() => Set(() => Condition = t => t == null || !typeof(T).IsAssignableFrom(t));

        private Binding<TContract> Set(Action change)
        {
            change();
            return this;
        }
    }

    public class DiContainer
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private readonly List<Binding> _bindings = new List<Binding>();
        private readonly Dictionary<(Type, object), object> _singles = new Dictionary<(Type, object), object>();
        internal readonly HashSet<object> Pending = new HashSet<object>();

        private readonly DiContainer _parent;

        public DiContainer(DiContainer parent = null)
        {
            _parent = parent;
            Bind<DiContainer>().FromInstance(this);
        }

        public Binding<T> Bind<T>()
        {
            var binding = new Binding<T> { Container = this, Contract = typeof(T), Concrete = typeof(T) };
            _bindings.Add(binding);
            return binding;
        }

        public T Resolve<T>() => ResolveId<T>(null);
        public T ResolveId<T>(object id) => (T) Get(typeof(T), id, false, null);

        public object Instantiate(Type type)
        {
            var obj = Construct(type);
            Inject(obj);
            return obj;
        }

        public void Inject(object obj)
        {
            var levels = new List<Type>();
            for (var t = obj.GetType(); t != null && t != typeof(object); t = t.BaseType)
                levels.Insert(0, t);
            var into = obj.GetType();
            foreach (var t in levels)
                foreach (var f in t.GetFields(Members))
                    if (f.GetCustomAttribute<InjectAttribute>() is InjectAttribute a && Get(f.FieldType, a.Id, a.Optional, into) is object v)
                        f.SetValue(obj, v);
            foreach (var t in levels)
                foreach (var p in t.GetProperties(Members))
                    if (p.GetCustomAttribute<InjectAttribute>() is InjectAttribute a && Get(p.PropertyType, a.Id, a.Optional, into) is object v)
                        p.SetValue(obj, v);
            foreach (var t in levels)
                foreach (var m in t.GetMethods(Members).Where(m => m.IsDefined(typeof(InjectAttribute))))
                    m.Invoke(obj, BindingFlags.DoNotWrapExceptions, null, Arguments(m, into), null);
        }

        public void InjectGameObject(GameObject gameObject)
        {
            foreach (var behaviour in SceneContext.Behaviours(gameObject.transform))
                Inject(behaviour);
        }

        private object Construct(Type type)
        {
            var ctors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var ctor = ctors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute)))
                ?? ctors.Where(c => c.IsPublic).OrderByDescending(c => c.GetParameters().Length).FirstOrDefault()
                ?? ctors.OrderBy(c => c.GetParameters().Length).FirstOrDefault();
            return ctor == null
                ? Activator.CreateInstance(type)
                : ctor.Invoke(BindingFlags.DoNotWrapExceptions, null, Arguments(ctor, type), null);
        }

        private object[] Arguments(MethodBase method, Type into) =>
            method.GetParameters().Select(p =>
            {
                var value = Get(p.ParameterType, null, p.HasDefaultValue, into);
                return value ?? (p.HasDefaultValue ? p.DefaultValue : null);
            }).ToArray();

        private object Get(Type type, object id, bool optional, Type into)
        {
            var found = Find(type, id, into, false);
            if (found.Count == 1)
                return found[0].Container.Make(found[0]);
            if (found.Count > 1)
                throw new ZenjectException($"Found multiple bindings of '{type}'{Describe(id)} while injecting into '{into}'");
            // Only arrays gather every matching binding here, whereas Zenject also fills List<T>
            // from all of them; a List<T> is resolved like any other type and so needs a binding
            // of its own.
            if (type.IsArray)
            {
                var all = Find(type.GetElementType(), id, into, true).Select(b => b.Container.Make(b)).ToList();
                var array = Array.CreateInstance(type.GetElementType(), all.Count);
                for (var i = 0; i < all.Count; i++)
                    array.SetValue(all[i], i);
                return array;
            }
            if (optional)
                return null;
            throw new ZenjectException($"Unable to resolve '{type}'{Describe(id)} while injecting into '{into?.ToString() ?? "(root)"}'");
        }

        private static string Describe(object id) => id == null ? "" : $" with id '{id}'";

        private List<Binding> Find(Type type, object id, Type into, bool all)
        {
            var found = _bindings.Where(b => b.Contract == type && Equals(b.Id, id) && b.Condition(into)).ToList();
            if (_parent != null && (all || found.Count == 0))
                found.AddRange(_parent.Find(type, id, into, all));
            return found;
        }

        private object Make(Binding b)
        {
            if (b.HasInstance)
            {
                if (Pending.Remove(b.Instance))
                    Inject(b.Instance);
                return b.Instance;
            }
            if (!b.IsSingle)
                return Instantiate(b.Concrete);
            var key = (b.Concrete, b.SingleId);
            if (_singles.TryGetValue(key, out var single))
                return single;
            single = _singles[key] = Construct(b.Concrete);
            Inject(single);
            return single;
        }

        internal void Start()
        {
            foreach (var b in _bindings.Where(b => b.IsNonLazy).ToList())
                Make(b);
            foreach (var b in _bindings.Where(b => b.Contract == typeof(IInitializable)).ToList())
                ((IInitializable) Make(b)).Initialize();
        }
    }

    public static class SceneContext
    {
        public static DiContainer Run(IEnumerable<GameObject> roots, DiContainer parent = null)
        {
            var container = new DiContainer(parent);
            var behaviours = roots.SelectMany(r => Behaviours(r.transform)).Distinct().ToList();
            container.Pending.UnionWith(behaviours);
            foreach (var installer in behaviours.OfType<MonoInstaller>())
            {
                installer.Container = container;
                installer.InstallBindings();
            }
            foreach (var behaviour in behaviours)
                if (container.Pending.Remove(behaviour))
                    container.Inject(behaviour);
            container.Start();
            return container;
        }

        internal static IEnumerable<MonoBehaviour> Behaviours(Transform transform)
        {
            foreach (var behaviour in transform.gameObject.GetComponents<MonoBehaviour>())
                yield return behaviour;
            for (var i = 0; i < transform.childCount; i++)
                foreach (var behaviour in Behaviours(transform.GetChild(i)))
                    yield return behaviour;
        }
    }
}
