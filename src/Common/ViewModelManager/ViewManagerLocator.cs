using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace NORROLIO.Common.ViewModelManager
{
    /// <summary>
    /// ViewManager Locator is to specify the servers in the project
    /// </summary>
    static class ViewManagerLocator
    {
        /// <summary>
        /// store All registered views information
        /// </summary>
        static Dictionary<Type, ViewManagerInfo> serviceList = new Dictionary<Type, ViewManagerInfo>();

        /// <summary>
        /// Resolves ViewManagerBase
        /// </summary>
        /// <typeparam name="T">specified type</typeparam>
        /// <returns></returns>
        public static T ResolveViewManager<T>()
        {
            // The indexer throws KeyNotFoundException for a type that was never registered.
            ViewManagerInfo viewInfo = serviceList[typeof(T)];

            return (T)viewInfo.ServiceInstance;
        }

        /// <summary>
        /// Register View instance for the relative view model
        /// </summary>
        public static void RegisterInstance<T>()
        {
            ViewManagerLocator.RegisterViewManager<T>();
        }

        /// <summary>
        /// Adds the view manager of the specified type to the registered list
        /// </summary>
        private static void RegisterViewManager<T>()
        {
            // Add throws ArgumentException for a duplicate, so each type may be registered only
            // once. The info object, and its instance, are built before the entry is added.
            serviceList.Add(typeof(T), new ViewManagerInfo(typeof(T)));
        }

        /// <summary>
        /// store the entity of registered view information
        /// </summary>
        private class ViewManagerInfo
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="ViewManagerInfo"/> class.
            /// </summary>
            /// <param name="sType">AS the type of ViewModelBase</param>
            public ViewManagerInfo(Type sType)
            {
                // The instance is created at registration time, not on first resolve.
                serviceType = sType;
                serviceImp = CreateInstance(serviceType);
            }

            /// <summary>
            /// Gets ServiceInstance
            /// </summary>
            public object ServiceInstance
            {
                get
                {
                    // Creation is retried on each read while the stored instance is null, for
                    // example after a constructor threw.
                    if (serviceImp == null)
                    {
                        serviceImp = CreateInstance(serviceType);
                    }
                    return serviceImp;
                }
            }

            /// <summary>
            /// Save the service type
            /// </summary>
            Type serviceType;

            /// <summary>
            /// Save the service implement
            /// </summary>
            object serviceImp = null;

            /// <summary>
            /// Instancies the specified type.
            /// </summary>
            /// <param name="type">The type.</param>
            /// <returns>the instance object</returns>
            private static object CreateInstance(Type type)
            {
                // At registration the type is not yet in the list, so construction proceeds. A
                // constructor parameter whose type is registered is given the stored instance; a
                // registered type whose instance is still null is constructed again.
                ViewManagerInfo info;
                if (ViewManagerLocator.serviceList.TryGetValue(type, out info) && info.serviceImp != null)
                {
                    return info.serviceImp;
                }
                try
                {
                    // Uses the first public constructor, and each of its parameters is resolved
                    // recursively. A type without one makes First throw, which is caught below.
                    ConstructorInfo ci = type.GetConstructors().First();
                    // Select is lazy: the parameters are created only when ToArray runs.
                    var parameters = ci.GetParameters().Select(parameter => CreateInstance(parameter.ParameterType));
                    return Activator.CreateInstance(type, parameters.ToArray());
                }
                catch
                {
                    // Any failure yields null, not an exception, so callers must expect null.
                    return null;
                }
            }
        }
    }
}
