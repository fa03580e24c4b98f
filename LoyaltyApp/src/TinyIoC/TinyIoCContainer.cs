using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TinyIoC
{
    /// <summary>
    /// The app's container. A registered interface or abstract class resolves to one shared instance
    /// of its implementation; an unregistered concrete class resolves to a new instance, built through
    /// its greediest constructor whose parameters all resolve.
    /// </summary>
    public sealed class TinyIoCContainer
    {
        /// <summary>
        /// A registered type's implementation and its shared instance, created on first resolve.
        /// </summary>
        sealed class Registration
        {
            public Type Implementation;
            public object Instance;
        }

        readonly ConcurrentDictionary<Type, Registration> _Registrations = new ConcurrentDictionary<Type, Registration>();

        public static TinyIoCContainer Current { get; } = new TinyIoCContainer();

        #region Registration

        /// <summary>
        /// Registers every interface and abstract base class of the concrete classes in the assemblies
        /// to the first of those classes, replacing an earlier registration of that type
        /// (<see cref="DuplicateImplementationActions.RegisterSingle"/>).
        /// </summary>
        public void AutoRegister(IEnumerable<Assembly> assemblies)
        {
            var found = new Dictionary<Type, Type>();
            foreach (var type in assemblies.SelectMany(a => a.GetTypes()).Where(t => t.IsClass() && !t.IsAbstract() && !t.ContainsGenericParameters))
                foreach (var service in type.GetInterfaces().Concat(AbstractBaseTypes(type)).Where(s => !found.ContainsKey(s)))
                    found[service] = type;

            foreach (var pair in found)
                _Registrations[pair.Key] = new Registration { Implementation = pair.Value };
        }

        /// <summary>
        /// Registers the instance as the shared instance of <typeparamref name="RegisterType"/>.
        /// </summary>
        public void Register<RegisterType>(RegisterType instance) where RegisterType : class
        {
            _Registrations[typeof(RegisterType)] = new Registration { Implementation = instance.GetType(), Instance = instance };
        }

        static IEnumerable<Type> AbstractBaseTypes(Type type)
        {
            for (var baseType = type.BaseType(); baseType != null; baseType = baseType.BaseType())
                if (baseType.IsAbstract())
                    yield return baseType;
        }

        #endregion

        #region Resolution

        public ResolveType Resolve<ResolveType>() where ResolveType : class
        {
            return (ResolveType)Resolve(typeof(ResolveType));
        }

        public object Resolve(Type resolveType)
        {
            if (!_Registrations.TryGetValue(resolveType, out var registration))
                return Construct(resolveType);

            lock (registration)
                return registration.Instance ??= Construct(registration.Implementation);
        }

        public bool CanResolve<ResolveType>() where ResolveType : class
        {
            return CanResolve(typeof(ResolveType));
        }

        bool CanResolve(Type type)
        {
            return _Registrations.ContainsKey(type) || Constructor(type) != null;
        }

        ConstructorInfo Constructor(Type type)
        {
            if (!type.IsClass() || type.IsAbstract())
                return null;

            return type.GetConstructors()
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p.ParameterType)));
        }

        object Construct(Type type)
        {
            var constructor = Constructor(type) ?? throw new InvalidOperationException("Unable to resolve type: " + type.FullName);
            return constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
        }

        #endregion
    }
}
