// Stand-in for the Ninject dependency-injection library, written from this code base's callers (Ninject is not served here).
// Modules: groups of bindings registered by Load() when the kernel loads them.
using System;
using Ninject.Syntax;

namespace Ninject.Modules
{
    public interface INinjectModule
    {
        /// <summary>The kernel the module is loaded into; null before loading.</summary>
        IKernel Kernel { get; }

        /// <summary>Called by the kernel: remembers it and registers the module's bindings.</summary>
        void OnLoad(IKernel kernel);
    }

    /// <summary>Base class of modules; Load() registers bindings with Bind, which go to Kernel.</summary>
    public abstract class NinjectModule : INinjectModule, IBindingRoot
    {
        public IKernel Kernel { get; private set; }

        public void OnLoad(IKernel kernel)
        {
            Kernel = kernel ?? throw new ArgumentNullException(nameof(kernel));
            Load();
        }

        public abstract void Load();

        public IBindingToSyntax<T> Bind<T>()
        {
            return LoadedKernel.Bind<T>();
        }

        public IBindingToSyntax<T1, T2> Bind<T1, T2>()
        {
            return LoadedKernel.Bind<T1, T2>();
        }

        private IKernel LoadedKernel =>
            Kernel ?? throw new InvalidOperationException($"Module {GetType().Name} is not loaded into a kernel.");
    }
}
