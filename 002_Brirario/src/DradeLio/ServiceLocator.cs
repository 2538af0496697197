/*
 * Registry that maps service types to wrappers, each owning one instance, filled through the Bind
 * overloads and read through Find. Binding registers the wrapper under the bound type and, through
 * CollectTypes, under every allowed interface and base class, so Find for any of them returns the
 * same instance unless an earlier binding already claimed that key. A wrapper creates the instance
 * on first use, creates it at bind time, or holds one the caller supplied. The service's
 * Initialize runs at creation, or for a supplied instance when it is bound. Flush disposes the
 * instances and empties the registry, so types can be bound again.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Brirario.Json;
using UnityEngine;

namespace DradeLio
{
    /// <summary>
    /// Carries a bind mode and an ordering value; Order defaults to 0 and can be set as a named
    /// argument, as Scheduler does.
    /// </summary>
    public class ServiceModuleAttribute : Attribute
    {
        public ServiceModuleAttribute(BindType type)
        {
            Type  = type;
            Order = 0;
        }

        public BindType Type
        {
            get;
            private set;
        }

        public int Order
        {
            get;

            set;
        }
    }
    
    public static class ServiceLocator
    {
        internal static void Initialize(JObject config)
        {
        }

        static void Bind(System.Type type, BindType bindType = BindType.Lazy)
        {
            if (!IsTypeAllowed(type))
            {
                throw new System.ApplicationException(
                    string.Format("Cannot bind type: {0}",
                        type.Name));
            }

            if (_contracts.ContainsKey(type))
            {
                throw new System.ApplicationException(
                    string.Format("Cannot re-bind service type: {0}", 
                        type.Name));
            }

            var wrapper = new TypedServiceWrapper(type);

            CollectTypes(type, wrapper);

            if (BindType.Immediate == bindType)
            {
                wrapper.Allocate();
            }
        }

        /// <summary>
        /// Registers without creating the instance; BindType.Immediate creates and initializes it
        /// now, and otherwise the first Find does.
        /// </summary>
        public static void Bind<ServiceType>(BindType bindType = BindType.Lazy) where ServiceType : class, IService, new()
        {
            var type = typeof(ServiceType);
            if (!IsTypeAllowed(type))
            {
                throw new System.ApplicationException(
                    string.Format("Cannot bind type: {0}",
                        type.Name));
            }

            // Only the bound type is checked, so two services that share an interface both bind,
            // and that interface keeps the first one.
            if (_contracts.ContainsKey(type))
            {
                throw new System.ApplicationException(
                    string.Format("Cannot re-bind service type: {0}", 
                        type.Name));
            }

            var wrapper = new ImplicitServiceWrapper<ServiceType>();

            CollectTypes(type, wrapper);

            if (BindType.Immediate == bindType)
            {
                wrapper.Get<ServiceType>();
            }
        }

        /// <summary>
        /// Always creates the instance now. The initializer runs after the service's own Initialize
        /// and receives the registered instance, which is also returned.
        /// </summary>
        public static ServiceType Bind<ServiceType>(Action<ServiceType> initializer) where ServiceType: class, IService, new ()
        {
            var type = typeof(ServiceType);
            if (!IsTypeAllowed(type))
            {
                throw new System.ApplicationException(
                    string.Format("Cannot bind type: {0}",
                        type.Name));
            }

            if (_contracts.ContainsKey(type))
            {
                throw new System.ApplicationException(
                    string.Format("Cannot re-bind service type: {0}", 
                        type.Name));
            }

            var wrapper = new ImplicitServiceWrapper<ServiceType>();

            CollectTypes(type, wrapper);

            // Instantiate the service
            var instance = wrapper.Get<ServiceType>();

            // Initialize the instance using the passed in delegate
            initializer(instance);

            return instance;
        }

        /// <summary>
        /// Keys come from the type argument, not from instance.GetType(): Bind&lt;IFoo&gt;(foo)
        /// registers IFoo and the allowed interfaces it extends, but not foo's class. Initialize
        /// runs after registration, so it can already Find that contract.
        /// </summary>
        public static void Bind<ServiceType>(ServiceType instance) where ServiceType : class, IService
        {
            if (null == instance)
            {
                throw new System.ApplicationException("Cannot bind null instance");
            }

            var type = typeof(ServiceType);
            if (!IsTypeAllowed(type))
            {
                throw new System.ApplicationException(
                    string.Format("Cannot bind type: {0}",
                        type.Name));
            }

            if (_contracts.ContainsKey(type))
            {
                throw new System.ApplicationException(
                    string.Format("Cannot re-bind service type: {0}", 
                        type.Name));
            }

            var wrapper = new ExplicitServiceWrapper<ServiceType>(instance);

            CollectTypes(type, wrapper);

            instance.Initialize();
        }

        /// <summary>
        /// Returns null for an unbound type; for a lazy wrapper, the first Find creates and
        /// initializes the service.
        /// </summary>
        public static ServiceType Find<ServiceType>() where ServiceType : class, IService
        {
            var type = typeof(ServiceType);

            ServiceWrapper wrapper;
            if (!_contracts.TryGetValue(type, out wrapper))
            {
                return null;
            }

            return wrapper.Get<ServiceType>();
        }

        /// <summary>
        /// Checks registration only and never creates the instance.
        /// </summary>
        public static bool HasContract<ServiceType>() where ServiceType : class, IService
        {
            return _contracts.ContainsKey(typeof(ServiceType));
        }

        /// <summary>
        /// A wrapper registered under several keys is disposed once per key. After the first pass
        /// its instance is null, so later passes do nothing. Disposal follows dictionary
        /// enumeration order.
        /// </summary>
        public static void Flush()
        {
            foreach (var kv in _contracts)
            {
                kv.Value.Dispose();
            }

            _contracts.Clear();
        }

        /// <summary>
        /// For example, for Scheduler the interfaces IService and System.IDisposable and the base
        /// type object are all rejected, so only the Scheduler key is added. A rejected type ends
        /// that branch of the walk. Keys that already exist are kept, so the first binding of a
        /// shared interface wins.
        /// </summary>
        static void CollectTypes(System.Type type, ServiceWrapper wrapper)
        {
            if (!IsTypeAllowed(type))
            {
                return;
            }

            if (!_contracts.ContainsKey(type))
            {
                _contracts[type] = wrapper;
            }

            foreach (var i in type.GetInterfaces())
            {
                CollectTypes(i, wrapper);
            }

           // An interface's BaseType is null, which IsTypeAllowed rejects, so the recursion ends
           // there.
           CollectTypes(type.BaseType, wrapper);
        }

        /// <summary>
        /// Accepts only types derived from IService, other than IService itself. Types in
        /// namespaces starting with System or UnityEngine are refused by an ordinal prefix test,
        /// and types with no namespace are allowed.
        /// </summary>
        static bool IsTypeAllowed(System.Type type)
        {
            if (type == null ||
                type == typeof(System.Object) ||
                type == typeof(IService))
            {
                return false;
            }
            
            if (!typeof(IService).IsAssignableFrom(type))
            {
                return false;
            }

            if (null != type.Namespace)
            {
                if (type.Namespace.StartsWith("System", StringComparison.Ordinal) ||
                    type.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// All registrations; one wrapper can be the value for several type keys.
        /// </summary>
        static readonly Dictionary<System.Type, ServiceWrapper> _contracts = new Dictionary<System.Type, ServiceWrapper>();

        abstract class ServiceWrapper : IDisposable
        {
            public abstract ServiceType Get<ServiceType>() where ServiceType : class, IService;
            public abstract void Dispose();
        }

        /// <summary>
        /// Creates InstanceType with its parameterless constructor on the first Get and initializes
        /// it there.
        /// </summary>
        class ImplicitServiceWrapper<InstanceType> : ServiceWrapper where InstanceType: class, IService, new()
        {
            InstanceType _instance;

            public override ServiceType Get<ServiceType>()
            {
                if (null == _instance)
                {
                    _instance = new InstanceType();
                    _instance.Initialize();
                }

                // NOTE: as pointer conversions cannot be done on type params, we do an as cast instead of direct cast
                return _instance as ServiceType;
            }

            public override void Dispose()
            {
                // First, determine if  the instance needs to be finalized
                IDisposable d = _instance as IDisposable;
                if (null != d)
                {
                    d.Dispose();
                }

                // Then free the instance
                _instance = default(InstanceType);

                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Creates an instance of a runtime type by reflection. Allocate does nothing once the
        /// instance exists, so calling it before Get creates the instance early without a second
        /// Initialize.
        /// </summary>
        class TypedServiceWrapper : ServiceWrapper
        {
            System.Type _type;
            object _instance;

            public TypedServiceWrapper(System.Type type)
            {
                _type = type;
            }

            public override ServiceType Get<ServiceType>()
            {
                // First, make sure the instance has been allocated
                if (null == _instance)
                {
                    Allocate();
                }

                // NOTE: as pointer conversions cannot be done on type params, we do an as cast instead of direct cast
                return _instance as ServiceType;
            }

            public void Allocate()
            {
                if (_instance == null)
                {
                    // The true argument lets a non-public parameterless constructor be used.
                    _instance = Activator.CreateInstance(_type, true);
                    (_instance as IService).Initialize();
                }
            }

            public override void Dispose()
            {
                // First, determine if  the instance needs to be finalized
                IDisposable d = _instance as IDisposable;
                if (null != d)
                {
                    d.Dispose();
                }

                // Then free the instance
                _instance = null;

                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Holds an instance the caller created; Get never creates one, and Flush disposes it like
        /// the others.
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
                // NOTE: as pointer conversions cannot be done on type params, we do an as cast instead of direct cast
                return _instance as ServiceType;
            }

            public override void Dispose()
            {
                // First, determine if  the instance needs to be finalized
                IDisposable d = _instance as IDisposable;
                if (null != d)
                {
                    d.Dispose();
                }

                // Then free the instance
                _instance = default(InstanceType);

                GC.SuppressFinalize(this);
            }
        }

        class DiscoveredServiceWrapper : ServiceWrapper
        {
            WeakReference _instance;

            public DiscoveredServiceWrapper(object instance)
            {
                _instance = new WeakReference(instance);
            }

            public override ServiceType Get<ServiceType>()
            {
                // If we have no instance, or it's been garbage collected, bail out
                if (null == _instance || !_instance.IsAlive)
                {
                    return default(ServiceType);
                }

                // NOTE: as pointer conversions cannot be done on type params, we do an as cast instead of direct cast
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
