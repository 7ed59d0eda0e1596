// Plain stand-in for the Zenject package (dependency injection): installers, a container with
// constructor injection, and the contexts that install a scene. Not the package; see README.md.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Zenject
{
    public class ScriptableObjectInstaller : ScriptableObject
    {
        public DiContainer Container { get; set; }
        public virtual void InstallBindings() { }
    }

    public class MonoInstaller : MonoBehaviour
    {
        public DiContainer Container { get; set; }
        public virtual void InstallBindings() { }
    }

    /// <summary>Bindings from a contract type to the instance that stands for it.</summary>
    public class DiContainer
    {
        private readonly List<Binder> _bindings = new List<Binder>();

        public Binder Bind<T>()
        {
            var binder = new Binder(this, typeof(T));
            _bindings.Add(binder);
            return binder;
        }

        public void BindInstance<T>(T p_instance) => Bind<T>().FromInstance(p_instance);

        internal bool HasBinding(Type p_type) => _bindings.Any(p_binder => p_binder._contract == p_type);

        internal object Resolve(Type p_type) =>
            (_bindings.FirstOrDefault(p_binder => p_binder._contract == p_type) ?? throw new InvalidOperationException("Nothing bound to " + p_type)).Get();

        /// <summary>Builds every NonLazy binding, in the order they were bound.</summary>
        public void BuildNonLazy()
        {
            foreach (Binder binder in _bindings.Where(p_binder => p_binder._nonLazy).ToArray()) binder.Get();
        }
    }

    /// <summary>One binding; each step returns it so the calls chain.</summary>
    public class Binder
    {
        private readonly DiContainer _container;
        private Type _concrete;
        private object[] _arguments = new object[0];
        private object _instance;
        private bool _made;
        private bool _single;
        internal readonly Type _contract;
        internal bool _nonLazy;

        internal Binder(DiContainer p_container, Type p_contract)
        {
            _container = p_container;
            _contract = _concrete = p_contract;
        }

        public Binder To<U>() { _concrete = typeof(U); return this; }
        public Binder AsSingle() { _single = true; return this; }
        public Binder WithArguments(params object[] p_arguments) { _arguments = p_arguments; return this; }
        public Binder NonLazy() { _nonLazy = true; return this; }
        public Binder FromInstance(object p_instance) { _instance = p_instance; _made = true; return this; }

        internal object Get()
        {
            if (_made) return _instance;
            object value = Build();
            if (_single) { _instance = value; _made = true; }
            return value;
        }

        /// <summary>
        /// Calls the constructor with the most parameters. Each argument: a WithArguments value of
        /// its type (each used once), else resolved; a null value fills one that cannot be resolved.
        /// </summary>
        private object Build()
        {
            ConstructorInfo constructor = _concrete.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .OrderByDescending(p_constructor => p_constructor.GetParameters().Length).First();
            var unused = _arguments.ToList();
            object[] values = constructor.GetParameters().Select(p_parameter =>
            {
                int i = unused.FindIndex(p_parameter.ParameterType.IsInstanceOfType);
                if (i < 0 && !_container.HasBinding(p_parameter.ParameterType)) i = unused.IndexOf(null);
                if (i < 0) return _container.Resolve(p_parameter.ParameterType);
                object value = unused[i];
                unused.RemoveAt(i);
                return value;
            }).ToArray();
            return constructor.Invoke(values);
        }
    }

    /// <summary>On Awake runs the MonoInstallers, then the ScriptableObjectInstallers, then builds the NonLazy bindings.</summary>
    public class Context : MonoBehaviour
    {
        public List<MonoInstaller> Installers = new List<MonoInstaller>();
        public List<ScriptableObjectInstaller> ScriptableObjectInstallers = new List<ScriptableObjectInstaller>();
        public DiContainer Container = new DiContainer();

        private void Awake()
        {
            foreach (MonoInstaller installer in Installers)
            {
                installer.Container = Container;
                installer.InstallBindings();
            }
            foreach (ScriptableObjectInstaller installer in ScriptableObjectInstallers)
            {
                installer.Container = Container;
                installer.InstallBindings();
            }
            Container.BuildNonLazy();
        }
    }

    public class SceneContext : Context { }
    public class ProjectContext : Context { }
}
