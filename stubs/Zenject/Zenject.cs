// Stand-in for Zenject, a dependency injection library: a small working container that binds
// instances and singles, builds singles by their constructors and fills their [Inject] fields, and a
// scene context that runs the installers, initializes the singles and ticks them each frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Zenject
{
    public interface IInitializable
    {
        void Initialize();
    }

    public interface ITickable
    {
        void Tick();
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class InjectAttribute : Attribute
    {
    }

    public class DiContainer
    {
        private readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();
        private readonly List<Type> singles = new List<Type>();

        public void BindInstance<T>(T instance) => instances[typeof(T)] = instance;

        /// <summary>
        /// Binds T to itself and to every interface it implements.
        /// </summary>
        public ScopeBinder BindInterfacesAndSelfTo<T>() => new ScopeBinder(() => singles.Add(typeof(T)));

        public T Resolve<T>() => (T)Resolve(typeof(T));

        /// <summary>
        /// Every single bound, built on first use.
        /// </summary>
        internal List<object> Singles => singles.Select(Resolve).ToList();

        private object Resolve(Type type)
        {
            if (instances.TryGetValue(type, out var instance)) return instance;

            var single = singles.FirstOrDefault(type.IsAssignableFrom)
                ?? throw new InvalidOperationException($"Unable to resolve '{type.Name}'");
            if (single != type) return Resolve(single);

            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            var built = constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
            instances[type] = built;
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (field.IsDefined(typeof(InjectAttribute))) field.SetValue(built, Resolve(field.FieldType));
            return built;
        }
    }

    public class ScopeBinder
    {
        private readonly Action asSingle;

        internal ScopeBinder(Action asSingle) => this.asSingle = asSingle;

        public void AsSingle() => asSingle();
    }

    public abstract class MonoInstaller : MonoBehaviour
    {
        public DiContainer Container { get; internal set; }

        public abstract void InstallBindings();
    }

    /// <summary>
    /// Runs its installers at Start, then initializes the singles; ticks them at each Update.
    /// </summary>
    public class SceneContext : MonoBehaviour
    {
        private List<object> singles = new List<object>();

        public List<MonoInstaller> Installers { get; } = new List<MonoInstaller>();
        public DiContainer Container { get; } = new DiContainer();

        private void Start()
        {
            foreach (var installer in Installers)
            {
                installer.Container = Container;
                installer.InstallBindings();
            }
            singles = Container.Singles;
            foreach (var single in singles.OfType<IInitializable>())
                single.Initialize();
        }

        private void Update()
        {
            foreach (var single in singles.OfType<ITickable>())
                single.Tick();
        }
    }
}
