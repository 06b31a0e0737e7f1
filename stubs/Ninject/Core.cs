// Stand-in for the Ninject dependency-injection library, written from this code base's callers (Ninject is not served here).
// The kernel interface, the injection attributes, IInitializable and ActivationException.
using System;
using Ninject.Modules;
using Ninject.Syntax;

namespace Ninject
{
    /// <summary>A container that holds bindings, loads modules and resolves services.</summary>
    public interface IKernel : IResolutionRoot, IBindingRoot, IDisposable
    {
        /// <summary>Loads the modules, calling each module's Load().</summary>
        void Load(params INinjectModule[] modules);

        /// <summary>Creates a module of the given type and loads it.</summary>
        void Load<TModule>() where TModule : INinjectModule, new();
    }

    /// <summary>Marks the constructor to use, or a property or method to inject after construction.</summary>
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property)]
    public sealed class InjectAttribute : Attribute
    {
    }

    /// <summary>Lets an injected property or parameter stay unset when nothing can be resolved for it.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
    public sealed class OptionalAttribute : Attribute
    {
    }

    /// <summary>Implemented by objects that want a call once the kernel has finished injecting them.</summary>
    public interface IInitializable
    {
        void Initialize();
    }

    /// <summary>Thrown when a service cannot be resolved or activated.</summary>
    [Serializable]
    public class ActivationException : Exception
    {
        public ActivationException()
        {
        }

        public ActivationException(string message) : base(message)
        {
        }

        public ActivationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
