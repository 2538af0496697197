using Brirario.Developer;
using Brirario.Json;
using Brirario.Logging;
using Brirario.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DradeLio
{
    /// <summary>
    /// Found by the auto scan in ServiceLocator.Initialize. Only the first instance's Order and
    /// Type are used.
    /// </summary>
    public class ServiceModuleAttribute : Attribute
    {
        public BindType Type { get; private set; }

        /// <summary>
        /// Ordering is a value, defaulting to 0, that determines the order of services are created.
        /// Lower values indicate early binding.
        /// </summary>
        public int Order { get; set; }

        public ServiceModuleAttribute(BindType type)
        {
            Type = type;
            Order = 0;
        }
    }

    /// <summary>
    /// A singleton service locator. The singleton classes that are bound to it produce instances, called Contracts.
    /// </summary>
    public static class ServiceLocator
    {
        /// <summary>
        /// A single wrapper appears under the concrete type and under every allowed interface and
        /// base type it has.
        /// </summary>
        static readonly Dictionary<Type, ServiceWrapper> _contracts = new Dictionary<Type, ServiceWrapper>();

        /// <summary>
        /// Initialize with a config.
        /// </summary>
        internal static void Initialize(JObject config)
        {
            if (config == null)
                config = JObject.Empty;
                
            // The auto scan is on unless the config sets "auto" to false.
            bool autoExported = config["auto"].AsBool(true);

            var timer = new ProfileTimer("ServiceLocator.Initialize");

            // "load" maps assembly-qualified type names to options. Names that Type.GetType cannot
            // resolve are skipped with a warning.
            var explicitTypes = config["load"].AsObject();
            var explicitlyBoundTypes = new HashSet<Type>();
            foreach (var pair in explicitTypes)
            {
                // A null returned here only triggers the warning. Bind still throws if the type is
                // not an IService or is already bound.
                var type = Type.GetType(pair.Key);
                if (type == null)
                {
                    Log.Warn("Could not create service from type name " + pair.Key);
                    continue;
                }

                // Get options.
                var obj = pair.Value.AsObject() ?? JObject.Empty;

                // Determine bind type.
                var bindType = obj["bind"].AsString("lazy") == "lazy" ? BindType.Lazy : BindType.Immediate;

                // Bind
                Bind(type, bindType);
                explicitlyBoundTypes.Add(type);
            }

            if (autoExported)
            {
                var serviceType = typeof(ServiceModuleAttribute);

                var typesAndAttributes =
                    AppDomain.CurrentDomain.GetAssemblies()
                        .SelectMany((asm) =>
                        {
                            // Assemblies whose types cannot be loaded are skipped instead of
                            // stopping startup.
                            try
                            {
                                return asm.GetTypes();
                            }
                            catch
                            {
                                Log.Warn(asm.FullName + " cannot be interrogated.");
                                return new Type[] { };
                            }
                        })
                        .Select((t) =>
                        {
                            var rawAttrs = t.GetCustomAttributes(serviceType, false);
                            // With no attributes this is an empty array, not null, so the Length
                            // check below is safe.
                            return new KeyValuePair<Type, ServiceModuleAttribute[]>(t, rawAttrs as ServiceModuleAttribute[]);
                        })
                        .Where((p) => p.Value.Length != 0)
                        .OrderBy((p) => p.Value[0].Order);
                
                // This throws if a type found by the scan is already bound by type or by one of
                // its interfaces.
                foreach (var pair in typesAndAttributes)
                {
                    // Skip the explicitly exported types.
                    if (explicitTypes.ContainsKey(pair.Key.FullName) || explicitlyBoundTypes.Contains(pair.Key))
                        continue;

                    // Get the attribute.
                    var attr = pair.Value[0];
                    Bind(pair.Key, attr.Type);
                }
            }

            // This timer has no listeners, so only the line below logs the time.
            timer.Stop();
            Log.Debug(timer.Name + ": " + timer.ElapsedMilliseconds + "ms");
        }

        /// <summary>
        /// Binding by runtime type. Immediate builds the instance and runs Initialize now, so it
        /// must come after earlier-ordered services.
        /// </summary>
        static void Bind(Type type, BindType bindType = BindType.Lazy)
        {
            // Validate type.
            if (!IsTypeAllowed(type))
                throw new ApplicationException("Cannot bind type: " + type.Name);

            // Make sure we dont double bind.
            if (_contracts.ContainsKey(type))
                throw new ApplicationException("Cannot re-bind service type: " + type.Name);

            // Create new instance and cache.
            var obj = new TypedServiceWrapper(type);
            // This registers the wrapper under the type and all its allowed supertypes.
            CollectTypes(type, obj);

            // If bind immediate, construct.
            if (BindType.Immediate == bindType)
                obj.Allocate();
        }

        /// <summary>
        /// Bind a service implicitly, so it auto-creates on request.
        /// </summary>
        public static void Bind<ServiceType>(BindType bindType = BindType.Lazy) where ServiceType : class, IService, new()
        {
            // Validate type.
            var type = typeof(ServiceType);
            if (!IsTypeAllowed(type))
                throw new ApplicationException("Cannot bind type: " + type.Name);

            // Make sure we dont double bind.
            if (_contracts.ContainsKey(type))
                throw new ApplicationException("Cannot re-bind service type: " + type.Name);

            // Create new instance and cache.
            var obj = new ImplicitServiceWrapper<ServiceType>();
            CollectTypes(type, obj);

            // If bind immediate, construct.
            if (BindType.Immediate == bindType)
                obj.Get<ServiceType>();
        }

        /// <summary>
        /// Bind a service explicitly; you must construct it yourself.
        /// </summary>
        public static void Bind<ServiceType>(ServiceType instance) where ServiceType : class, IService
        {
            // Validate instance.
            if (instance == null)
                throw new ApplicationException("Cannot bind null instance");

            // Validate type. Explicit instances are keyed by their runtime type, so an instance
            // passed as IService (the Framework's context) binds under its own type and interfaces.
            var type = instance.GetType();
            if (!IsTypeAllowed(type))
                throw new ApplicationException("Cannot bind type: " + type.Name);

            // Make sure we dont double bind.
            if (_contracts.ContainsKey(type))
                throw new ApplicationException("Cannot re-bind service type: " + type.Name);

            // Create new instance and cache.
            var obj = new ExplicitServiceWrapper<ServiceType>(instance);
            CollectTypes(type, obj);
            // Initialize runs after registration, so the service can already Find itself.
            instance.Initialize();
        }

        /// <summary>
        /// Locate a service from the ServiceLocator. Will attempt to construct if the class
        /// is defined as a ImplicitService.
        /// </summary>
        public static ServiceType Find<ServiceType>() where ServiceType : class, IService
        {
            var type = typeof(ServiceType);
            ServiceWrapper obj;
            if (_contracts.TryGetValue(type, out obj))
                return obj.Get<ServiceType>();
            // Returns null for an unbound type, and also when the instance is not a ServiceType.
            return null;
        }

        /// <summary>
        /// Determine if a contract is locatable.
        /// </summary>
        public static bool HasContract<ServiceType>() where ServiceType : class, IService
        {
            return _contracts.ContainsKey(typeof(ServiceType));
        }

        /// <summary>
        /// Flush the contract cache and destroy all constructed locatables.
        /// </summary>
        public static void Flush()
        {
            // Disposes every entry, including repeated ones. Wrappers null their instance, so the
            // shared instance is disposed only once.
            foreach (var contract in _contracts)
                contract.Value.Dispose();
            _contracts.Clear();
        }

        /// <summary>
        /// Locatable services have contracts that are bound to them. This is useful
        /// for constructor bindings.
        /// </summary>
        static void CollectTypes(Type type, ServiceWrapper wrapper)
        {
            if (!IsTypeAllowed(type))
                return;

            // The first binding to claim an interface or base type keeps it. Later services do not
            // take over a shared interface.
            if (!_contracts.ContainsKey(type))
            {
                _contracts[type] = wrapper;
            }

            var ifaces = type.GetInterfaces();
            foreach (var iface in ifaces)
                CollectTypes(iface, wrapper);

            var baseType = type.BaseType;
            // Recursion stops at object or null, because IsTypeAllowed returns false for both.
            CollectTypes(baseType, wrapper);
        }

        static bool IsTypeAllowed(Type type)
        {
            // Disallow basic bindings, and built in/external types.
            if (type == null || type == typeof(object) || type == typeof(IService))
                return false;
            // Only IService types and their IService-derived interfaces get entries, so plain
            // interfaces are never used as keys.
            if (!typeof(IService).IsAssignableFrom(type))
                return false;
            if (type.Namespace != null)
            {
                // Framework and engine types are never used as keys, even when they implement
                // IService.
                if (type.Namespace.StartsWith("System", StringComparison.InvariantCulture) ||
                    type.Namespace.StartsWith("UnityEngine", StringComparison.InvariantCulture))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// A contract.
        /// </summary>
        abstract class ServiceWrapper : IDisposable
        {
            public abstract ServiceType Get<ServiceType>() where ServiceType : class, IService;
            public abstract void Dispose();
        }

        /// <summary>
        /// An implicit contract.  Default, on demand, while enabling use of constructors.
        /// </summary>
        class ImplicitServiceWrapper<InstanceType> : ServiceWrapper where InstanceType : class, IService, new()
        {
            private InstanceType _instance;

            public override ServiceType Get<ServiceType>()
            {
                // Creates and initializes the service on first Get. Nothing here guards against
                // two threads calling at once.
                if (_instance == null)
                {
                    _instance = new InstanceType();
                    _instance.Initialize();
                }

                return _instance as ServiceType;
            }

            public override void Dispose()
            {
                var disposable = _instance as IDisposable;
                if (disposable != null) disposable.Dispose();
                _instance = null;
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// A contract that is bound by type.
        /// </summary>
        class TypedServiceWrapper : ServiceWrapper
        {
            Type _type;
            object _instance;

            public TypedServiceWrapper(Type type) { _type = type; }

            public override ServiceType Get<ServiceType>()
            {
                if (_instance == null)
                    Allocate();
                return _instance as ServiceType;
            }

            public void Allocate()
            {
                if (_instance != null)
                    return;
                // The true argument allows a non-public parameterless constructor. The type must
                // still have one.
                _instance = Activator.CreateInstance(_type, true);
                (_instance as IService).Initialize();
            }

            public override void Dispose()
            {
                var disp = _instance as IDisposable;
                if (disp != null) disp.Dispose();
                _instance = null;
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// An explicit contract - You control the lifecycle.
        /// </summary>
        class ExplicitServiceWrapper<InstanceType> : ServiceWrapper where InstanceType : class, IService
        {
            InstanceType _instance;

            public ExplicitServiceWrapper(InstanceType instance)
            {
                _instance = instance;
            }

            public override ServiceType Get<ServiceType>()
            {
                return _instance as ServiceType;
            }

            public override void Dispose()
            {
                var disposable = _instance as IDisposable;
                if (disposable != null) disposable.Dispose();
                _instance = null;
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// A discoverable contract.
        /// </summary>
        class DiscoveredServiceWrapper : ServiceWrapper
        {
            /// <summary>
            /// Holds the instance weakly, so Get returns null once it has been collected.
            /// </summary>
            WeakReference _instance;

            public DiscoveredServiceWrapper(object instance)
            {
                _instance = new WeakReference(instance);
            }

            public override ServiceType Get<ServiceType>()
            {
                if (_instance == null || !_instance.IsAlive)
                    return null;
                return _instance.Target as ServiceType;
            }

            public override void Dispose()
            {
                _instance = null;
                GC.SuppressFinalize(this);
            }
        }
    }
}
