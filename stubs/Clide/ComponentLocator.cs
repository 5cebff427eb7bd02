// Stand-in for the shell automation library (outside code, not served by any registry): the service
// locator of an environment. It gives the environment's own services, creates the components of the
// loaded assemblies (by the widest constructor it can fill; a Func<T> is the factory that a
// component's property gives, else one resolving T) and asks the host for the rest.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Clide.Commands;
using Clide.CommonComposition;
using Clide.Events;
using Clide.Solution;
using CommonServiceLocator;
using Microsoft.Practices.ServiceLocation;

namespace Clide
{
    internal class ComponentLocator : ServiceLocatorImplBase, Microsoft.Practices.ServiceLocation.IServiceLocator
    {
        private readonly Dictionary<Type, Lazy<object>> services = new Dictionary<Type, Lazy<object>>();
        private readonly Dictionary<Type, object> singletons = new Dictionary<Type, object>();
        private readonly DevEnv devEnv;
        private Type[] components;
        private int scannedAssemblies;

        public ComponentLocator(DevEnv devEnv)
        {
            this.devEnv = devEnv;
            Add(typeof(IDevEnv), () => devEnv);
            Add(typeof(IUIThread), () => devEnv);
            Add(typeof(IStatusBar), () => devEnv);
            Add(typeof(IShellEvents), () => devEnv);
            Add(typeof(Microsoft.Practices.ServiceLocation.IServiceLocator), () => this);
            Add(typeof(ISettingsManager), () => new SettingsManager());
            Add(typeof(ISolutionExplorer), () => new SolutionExplorer());
            AddWindowServices();
        }

        private void Add(Type serviceType, Func<object> create)
        {
            services[serviceType] = new Lazy<object>(create);
        }

        /// <summary>Made on first use only: they need the WPF assemblies.</summary>
        private void AddWindowServices()
        {
            Add(typeof(IMessageBoxService), () => new MessageBoxService());
            Add(typeof(IDialogWindowFactory), () => new DialogWindowFactory());
        }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            if (!string.IsNullOrEmpty(key))
                throw new InvalidOperationException("No component named '" + key + "'.");

            Lazy<object> service;
            if (services.TryGetValue(serviceType, out service))
                return service.Value;

            // A factory of a service, as the library's container gives: the one a component's
            // property gives, else one that resolves the service anew on each call.
            if (serviceType.IsGenericType && serviceType.GetGenericTypeDefinition() == typeof(Func<>))
            {
                var factory = Components().SelectMany(t => t.GetProperties()).FirstOrDefault(p => p.PropertyType == serviceType);
                return factory != null ? factory.GetValue(Create(factory.DeclaringType))
                    : Delegate.CreateDelegate(serviceType, this, typeof(ServiceLocatorImplBase).GetMethod("GetInstance", Type.EmptyTypes).MakeGenericMethod(serviceType.GetGenericArguments()));
            }

            var component = FindComponent(serviceType);
            if (component != null)
                return Create(component);

            var instance = devEnv.HostServices?.GetService(serviceType);
            if (instance == null)
                throw new InvalidOperationException("No component or service for " + serviceType + ".");
            return instance;
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            return Components().Where(t => Provides(t, serviceType)).Select(Create).ToList();
        }

        private Type FindComponent(Type serviceType)
        {
            return Components().FirstOrDefault(t => Provides(t, serviceType));
        }

        /// <summary>A class that can't be loaded here (one naming WPF types under Mono) provides nothing.</summary>
        private static bool Provides(Type component, Type serviceType)
        {
            try
            {
                return serviceType.IsAssignableFrom(component);
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }

        /// <summary>Component classes of the loaded assemblies; scanned again when more are loaded.</summary>
        private Type[] Components()
        {
            lock (singletons)
            {
                var assemblies = AppDomain.CurrentDomain.GetAssemblies();
                if (components == null || assemblies.Length != scannedAssemblies)
                {
                    scannedAssemblies = assemblies.Length;
                    components = assemblies
                        .Where(a => a.GetReferencedAssemblies().Any(r => r.Name == "Clide"))
                        .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                        .Where(t => t.IsClass && !t.IsAbstract && IsComponent(t))
                        .ToArray();
                }
                return components;
            }
        }

        private static bool IsComponent(Type type)
        {
            return type.IsDefined(typeof(ComponentAttribute), false)
                || type.IsDefined(typeof(SettingsAttribute), false)
                || type.IsDefined(typeof(CommandAttribute), false);
        }

        private object Create(Type type)
        {
            var component = type.GetCustomAttribute<ComponentAttribute>();
            var shared = component == null || component.IsSingleton;
            object instance;
            lock (singletons)
            {
                if (shared && singletons.TryGetValue(type, out instance))
                    return instance;
            }

            var constructors = type.GetConstructors();
            if (constructors.Length == 0)
                constructors = type.GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic);
            // The widest constructor whose parameters resolve to values of their types; the narrowest one
            // fails as it is.
            var candidates = constructors.OrderByDescending(c => c.GetParameters().Length).ToArray();
            object[] args = null;
            var constructor = candidates.First(c => (args = Resolve(c, c == candidates.Last())) != null);
            instance = constructor.Invoke(args);

            if (shared)
            {
                lock (singletons)
                    singletons[type] = instance;
            }
            return instance;
        }

        /// <summary>
        /// The constructor's arguments; null when one can't be resolved to a value of its type and a narrower
        /// constructor is left.
        /// </summary>
        private object[] Resolve(ConstructorInfo constructor, bool narrowest)
        {
            try
            {
                var parameters = constructor.GetParameters();
                var args = parameters.Select(Resolve).ToArray();
                return narrowest || parameters.All(p => args[p.Position] == null || p.ParameterType.IsInstanceOfType(args[p.Position])) ? args : null;
            }
            catch (ActivationException) when (!narrowest)
            {
                return null;
            }
        }

        private object Resolve(ParameterInfo parameter)
        {
            try
            {
                return GetInstance(parameter.ParameterType);
            }
            catch (ActivationException)
            {
                if (parameter.IsOptional)
                    return parameter.DefaultValue;
                throw;
            }
        }
    }
}
