/*
 * On Load, every type of the derived module's own assembly is scanned. Each concrete class that
 * carries its own TypeKeyAttribute is bound by that key, as a named binding, to each of the three
 * delta interfaces it implements, so one class can get up to three bindings. Handlers also add one
 * Path2Handler constant per folder pattern. Ninject's generic Bind needs compile-time types, so
 * the discovered types reach BindNamedCore through reflection.
 */
using System;
using System.Reflection;
using Ninject.Modules;
using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    /// <summary>
    /// Registers the handlers, diff generators and serializable objects (fingerprints, diff
    /// commands) of the assembly of the derived module, each under its type key, and the folder
    /// patterns of its handlers. A plug-in assembly holds one empty subclass.
    /// </summary>
    [PublicImplements]
    public abstract class DeltaPlugInModule : NinjectModule
    {
        /// <summary>
        /// Looked up once for all modules; NonPublic | Instance is needed because BindNamedCore is
        /// a private instance method.
        /// </summary>
        private static readonly MethodInfo s_BindNamed =
            typeof(DeltaPlugInModule).GetMethod(nameof(BindNamedCore), BindingFlags.Instance | BindingFlags.NonPublic);

        public override void Load()
        {
            foreach (var type in GetType().Assembly.GetTypes())
            {
                // Inherit is false, so a subclass of a keyed class is skipped unless it declares
                // its own TypeKey; interfaces and structs are skipped too.
                if (!type.IsClass || type.IsAbstract || !Attribute.IsDefined(type, typeof(TypeKeyAttribute), false))
                {
                    continue;
                }

                var typeKey = TypeKeyAndPatternAttributeExtension.GetTypeKey(type);

                if (typeof(IItemDeltaHandler).IsAssignableFrom(type))
                {
                    BindNamed(typeof(IItemDeltaHandler), type, typeKey);
                    // Each pattern gets its own constant, so a handler with two
                    // DeltaHandlerPattern attributes yields two Path2Handler entries that both
                    // name its type key.
                    foreach (var pattern in TypeKeyAndPatternAttributeExtension.GetHandlerPatterns(type))
                    {
                        Bind<Path2Handler>().ToConstant(new Path2Handler { Pattern = pattern, Handler = typeKey });
                    }
                }

                // These are separate ifs, not else-ifs, so a class that is both a handler and a
                // serializable object is bound under both services.
                if (typeof(IDiffGenerator).IsAssignableFrom(type))
                {
                    BindNamed(typeof(IDiffGenerator), type, typeKey);
                }

                if (typeof(ISerializableObject).IsAssignableFrom(type))
                {
                    BindNamed(typeof(ISerializableObject), type, typeKey);
                }
            }
        }

        private void BindNamed(Type service, Type implementation, string name)
        {
            // Invoke wraps any exception thrown inside BindNamedCore in a
            // TargetInvocationException.
            s_BindNamed.MakeGenericMethod(service, implementation).Invoke(this, new object[] { name });
        }

        private void BindNamedCore<TService, TImplementation>(string name)
            where TImplementation : TService
        {
            Bind<TService>().To<TImplementation>().Named(name);
        }
    }
}
