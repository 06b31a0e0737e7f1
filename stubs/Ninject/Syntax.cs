// Stand-in for the Ninject dependency-injection library, written from this code base's callers (Ninject is not served here).
// The resolution and binding interfaces, and the fluent syntax that Bind<T>() returns.
using System;
using System.Collections.Generic;
using Ninject.Activation;
using Ninject.Parameters;

namespace Ninject.Syntax
{
    /// <summary>Something services can be resolved from; the typed calls are in ResolutionExtensions.</summary>
    public interface IResolutionRoot
    {
        /// <summary>
        /// Resolves one instance of the service (by name when name is not null). When nothing matches,
        /// returns null if optional is set and throws ActivationException otherwise.
        /// </summary>
        object Resolve(Type service, string name, IReadOnlyList<IParameter> parameters, bool optional);

        /// <summary>Resolves one instance per matching binding.</summary>
        IEnumerable<object> ResolveAll(Type service, string name, IReadOnlyList<IParameter> parameters);
    }

    /// <summary>Something bindings can be registered with.</summary>
    public interface IBindingRoot
    {
        IBindingToSyntax<T> Bind<T>();

        /// <summary>One binding serving two service types (one shared instance when in singleton scope).</summary>
        IBindingToSyntax<T1, T2> Bind<T1, T2>();
    }

    /// <summary>Chooses what a binding for T resolves to. Without a call, T is constructed itself.</summary>
    public interface IBindingToSyntax<T>
    {
        IBindingOptionsSyntax<T> To<TImplementation>() where TImplementation : T;

        IBindingOptionsSyntax<T> ToSelf();

        /// <summary>Always returns the given instance.</summary>
        IBindingOptionsSyntax<T> ToConstant(T value);

        IBindingOptionsSyntax<T> ToMethod(Func<IContext, T> method);

        /// <summary>Resolves TProvider from the kernel and lets it create each instance.</summary>
        IBindingOptionsSyntax<T> ToProvider<TProvider>() where TProvider : IProvider;
    }

    /// <summary>Chooses what a binding for two service types resolves to.</summary>
    public interface IBindingToSyntax<T1, T2>
    {
        IBindingOptionsSyntax<TImplementation> To<TImplementation>() where TImplementation : T1, T2;
    }

    /// <summary>Scope, name, condition and constructor arguments of a binding.</summary>
    public interface IBindingOptionsSyntax<T>
    {
        /// <summary>One instance per binding, created on first use and disposed with the kernel.</summary>
        IBindingOptionsSyntax<T> InSingletonScope();

        /// <summary>Only resolvable by requests for this name.</summary>
        IBindingOptionsSyntax<T> Named(string name);

        /// <summary>
        /// Applies only when injected into TParent (or a subtype); such a matching conditional binding
        /// wins over unconditional ones.
        /// </summary>
        IBindingOptionsSyntax<T> WhenInjectedInto<TParent>();

        /// <summary>Passes the value to every constructor parameter of type TValue.</summary>
        IBindingOptionsSyntax<T> WithConstructorArgument<TValue>(TValue value);
    }
}
