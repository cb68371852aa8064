/*
 * Process-wide lookup that maps each interface type to one shared instance. Register stores an
 * instance under interface T, and both Provide overloads fetch it by type. A type with no
 * registration makes Provide throw ArgumentException, so registration must happen before the first
 * lookup.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Reflection;

namespace Quanotra.Payment.Base
{
    public static class InterfaceProvider
    {
        public static T Provide<T>()
        {
            object instance;

            if (implementations.TryGetValue(typeof(T), out instance))
            {
                return (T)instance;
            }
            else
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Type {0} has no implementation. Did you register it?", typeof(T).FullName));
            }
        }

        public static object Provide(Type type)
        {
            object instance;

            if (implementations.TryGetValue(type, out instance))
            {
                return instance;
            }
            else
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Type {0} has no implementation. Did you register it?", type.FullName));
            }
        }

        public static void Register<T>(T instance)
        {
            // Only interface types are accepted, so calling Register with a concrete T inferred
            // from the argument throws.
            if (typeof(T).GetTypeInfo().IsInterface == false)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Type {0} should be an interface.", typeof(T).FullName));
            }

            // The update delegate returns the existing value, so a later Register for the same
            // interface is ignored and the first instance stays.
            implementations.AddOrUpdate(typeof(T), instance, (k, v) => v);
        }

        private static readonly ConcurrentDictionary<Type, object> implementations = new ConcurrentDictionary<Type, object>();
    }
}
