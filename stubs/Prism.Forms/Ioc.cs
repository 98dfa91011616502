// Stand-in for Prism.Forms (not served here): its dependency-injection part. One small container
// keeps registrations (type, singleton or instance), builds classes by constructor injection and
// remembers the pages registered for navigation.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        object Resolve(Type type);

        T Resolve<T>() => (T)Resolve(typeof(T));
    }

    /// <summary>
    /// Only these registration forms exist here. Prism's IContainerRegistry also has named and
    /// scoped registrations and IsRegistered.
    /// </summary>
    public interface IContainerRegistry
    {
        IContainerRegistry Register<TFrom, TTo>() where TTo : TFrom;
        IContainerRegistry Register<T>();
        IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom;
        IContainerRegistry RegisterSingleton<T>();
        IContainerRegistry RegisterInstance<T>(T instance);
        IContainerRegistry RegisterForNavigation<TView>(string name = null) where TView : Page;
        IContainerRegistry RegisterForNavigation<TView, TViewModel>(string name = null) where TView : Page;
    }

    /// <summary>Raised when a type cannot be built; GetErrors lists every type that failed on the way.</summary>
    public class ContainerResolutionException : Exception
    {
        readonly List<KeyValuePair<Type, Exception>> _errors;

        public ContainerResolutionException(Type serviceType, Exception innerException,
            IEnumerable<KeyValuePair<Type, Exception>> errors = null)
            : base($"Could not resolve {serviceType?.FullName}: {innerException?.Message}", innerException)
        {
            ServiceType = serviceType;
            _errors = errors?.ToList() ?? new List<KeyValuePair<Type, Exception>> { new(serviceType, innerException) };
        }

        public Type ServiceType { get; }

        public IReadOnlyList<KeyValuePair<Type, Exception>> GetErrors() => _errors;
    }

    /// <summary>
    /// This class resolves types itself, by reflection over public constructors. Prism passes
    /// resolution to a container library such as DryIoc or Unity.
    /// </summary>
    internal sealed class PrismContainer : IContainerProvider, IContainerRegistry
    {
        sealed class Registration
        {
            public Type Type;
            public bool Singleton;
            public object Instance;
            public Func<object> Factory;
        }

        readonly Dictionary<Type, Registration> _registrations = new();
        readonly Dictionary<string, Type> _pages = new();
        readonly Dictionary<Type, Type> _viewModels = new();
        [ThreadStatic] static List<Type> t_building;

        /// <summary>The container of the last PrismApplication created (ViewModelLocator uses it).</summary>
        internal static PrismContainer Current { get; set; }

        IContainerRegistry Add(Type service, Registration r)
        {
            lock (_registrations) _registrations[service] = r;
            return this;
        }

        public IContainerRegistry Register<TFrom, TTo>() where TTo : TFrom => Add(typeof(TFrom), new Registration { Type = typeof(TTo) });
        public IContainerRegistry Register<T>() => Add(typeof(T), new Registration { Type = typeof(T) });
        public IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom =>
            Add(typeof(TFrom), new Registration { Type = typeof(TTo), Singleton = true });
        public IContainerRegistry RegisterSingleton<T>() => Add(typeof(T), new Registration { Type = typeof(T), Singleton = true });
        public IContainerRegistry RegisterInstance<T>(T instance) =>
            Add(typeof(T), new Registration { Instance = instance ?? throw new ArgumentNullException(nameof(instance)), Singleton = true });
        internal void RegisterFactory(Type service, Func<object> factory) => Add(service, new Registration { Factory = factory });

        public IContainerRegistry RegisterForNavigation<TView>(string name = null) where TView : Page =>
            RegisterPage(typeof(TView), null, name);
        public IContainerRegistry RegisterForNavigation<TView, TViewModel>(string name = null) where TView : Page =>
            RegisterPage(typeof(TView), typeof(TViewModel), name);

        IContainerRegistry RegisterPage(Type view, Type viewModel, string name)
        {
            lock (_pages)
            {
                _pages[string.IsNullOrEmpty(name) ? view.Name : name] = view;
                if (viewModel != null) _viewModels[view] = viewModel;
            }
            return this;
        }

        internal Type PageType(string name) { lock (_pages) return _pages.TryGetValue(name, out var t) ? t : null; }
        internal Type ViewModelType(Type view) { lock (_pages) return _viewModels.TryGetValue(view, out var t) ? t : null; }

        public object Resolve(Type type)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));
            Registration r;
            lock (_registrations) _registrations.TryGetValue(type, out r);
            if (r == null) return Build(type, type);
            if (r.Factory != null) return r.Factory();
            if (!r.Singleton) return Build(type, r.Type);
            lock (r) return r.Instance ??= Build(type, r.Type);
        }

        static bool Constructible(Type t) => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && !t.IsArray
            && t != typeof(string) && !typeof(Delegate).IsAssignableFrom(t);

        object Build(Type service, Type impl)
        {
            if (!Constructible(impl))
                throw new ContainerResolutionException(service,
                    new InvalidOperationException($"{service.FullName} is not registered and is not a concrete class."));
            var building = t_building ??= new List<Type>();
            if (building.Contains(impl))
                throw new ContainerResolutionException(service, new InvalidOperationException(
                    "Circular dependency: " + string.Join(" -> ", building.Append(impl).Select(t => t.Name))));
            building.Add(impl);
            try
            {
                var errors = new List<KeyValuePair<Type, Exception>>();
                Exception last = null;
                // The public constructor with the most parameters that can all be resolved wins.
                foreach (var ctor in impl.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
                {
                    var ps = ctor.GetParameters();
                    var args = new object[ps.Length];
                    var ok = true;
                    for (var i = 0; i < ps.Length && ok; i++)
                    {
                        try { args[i] = Resolve(ps[i].ParameterType); }
                        catch (ContainerResolutionException ex)
                        {
                            if (ps[i].HasDefaultValue) { args[i] = ps[i].DefaultValue; continue; }
                            ok = false;
                            last = ex;
                            errors.AddRange(ex.GetErrors());
                        }
                    }
                    if (!ok) continue;
                    try { return ctor.Invoke(args); }
                    catch (TargetInvocationException tie)
                    {
                        var inner = tie.InnerException ?? tie;
                        var errs = inner is ContainerResolutionException cre ? cre.GetErrors().ToList() : new List<KeyValuePair<Type, Exception>>();
                        errs.Add(new(impl, inner));
                        throw new ContainerResolutionException(service, inner, errs);
                    }
                }
                last ??= new MissingMethodException($"{impl.FullName} has no public constructor.");
                errors.Add(new(impl, last));
                throw new ContainerResolutionException(service, last, errors);
            }
            finally
            {
                building.RemoveAt(building.Count - 1);
            }
        }
    }
}
