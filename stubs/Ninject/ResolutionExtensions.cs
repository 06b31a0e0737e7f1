// Stand-in for the Ninject dependency-injection library, written from this code base's callers (Ninject is not served here).
// The typed Get / TryGet / GetAll calls on any resolution root.
using System.Collections.Generic;
using System.Linq;
using Ninject.Parameters;
using Ninject.Syntax;

namespace Ninject
{
    public static class ResolutionExtensions
    {
        /// <summary>Resolves the single binding for T; throws ActivationException when there is none.</summary>
        public static T Get<T>(this IResolutionRoot root, params IParameter[] parameters)
        {
            return (T)root.Resolve(typeof(T), null, parameters, false);
        }

        /// <summary>Resolves the binding for T with the given name.</summary>
        public static T Get<T>(this IResolutionRoot root, string name, params IParameter[] parameters)
        {
            return (T)root.Resolve(typeof(T), name, parameters, false);
        }

        /// <summary>Like Get, but returns default(T) when no binding matches.</summary>
        public static T TryGet<T>(this IResolutionRoot root, params IParameter[] parameters)
        {
            return root.Resolve(typeof(T), null, parameters, true) is T value ? value : default(T);
        }

        /// <summary>Like the named Get, but returns default(T) when no binding matches.</summary>
        public static T TryGet<T>(this IResolutionRoot root, string name, params IParameter[] parameters)
        {
            return root.Resolve(typeof(T), name, parameters, true) is T value ? value : default(T);
        }

        /// <summary>Resolves one instance per matching binding, in binding order.</summary>
        public static IEnumerable<T> GetAll<T>(this IResolutionRoot root, params IParameter[] parameters)
        {
            return root.ResolveAll(typeof(T), null, parameters).Cast<T>();
        }

        /// <summary>Resolves one instance per binding with the given name.</summary>
        public static IEnumerable<T> GetAll<T>(this IResolutionRoot root, string name, params IParameter[] parameters)
        {
            return root.ResolveAll(typeof(T), name, parameters).Cast<T>();
        }
    }
}
