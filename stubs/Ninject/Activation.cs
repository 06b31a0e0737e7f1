// Stand-in for the Ninject dependency-injection library, written from this code base's callers (Ninject is not served here).
// The activation context handed to factory methods and providers, and the provider base class.
using System;
using System.Collections.Generic;
using System.Linq;
using Ninject.Parameters;

namespace Ninject.Activation
{
    /// <summary>Describes one resolution: what is requested, for whom, and with which parameters.</summary>
    public interface IContext
    {
        /// <summary>The kernel doing the resolution.</summary>
        IKernel Kernel { get; }

        /// <summary>The requested service type.</summary>
        Type Service { get; }

        /// <summary>The requested binding name, or null.</summary>
        string Name { get; }

        /// <summary>The request's parameters followed by those of the binding.</summary>
        IReadOnlyList<IParameter> Parameters { get; }

        /// <summary>The context of the object receiving this one as a dependency, or null for a direct request.</summary>
        IContext Parent { get; }

        /// <summary>The type whose constructor, property or method receives the instance, or null.</summary>
        Type InjectedInto { get; }
    }

    /// <summary>Creates instances for a ToProvider binding.</summary>
    public interface IProvider
    {
        Type Type { get; }

        object Create(IContext context);
    }

    /// <summary>Base class for providers creating instances of T.</summary>
    public abstract class Provider<T> : IProvider
    {
        public virtual Type Type => typeof(T);

        public object Create(IContext context)
        {
            return CreateInstance(context);
        }

        protected abstract T CreateInstance(IContext context);
    }

    internal sealed class Context : IContext
    {
        private static readonly IParameter[] s_NoParameters = new IParameter[0];

        public Context(StandardKernel kernel, Type service, string name, IEnumerable<IParameter> parameters,
            Context parent, Type injectedInto, string description)
        {
            Owner = kernel;
            Service = service;
            Name = name;
            Parameters = parameters?.Where(p => p != null).ToArray() ?? s_NoParameters;
            Parent = parent;
            InjectedInto = injectedInto;
            Description = description;
        }

        public StandardKernel Owner { get; }

        public IKernel Kernel => Owner;

        public Type Service { get; }

        public string Name { get; }

        public IReadOnlyList<IParameter> Parameters { get; }

        public Context Parent { get; }

        IContext IContext.Parent => Parent;

        public Type InjectedInto { get; }

        /// <summary>One line of the activation path shown in error messages.</summary>
        public string Description { get; }

        /// <summary>The binding being activated; null until one is chosen.</summary>
        public Binding Binding { get; private set; }

        public Context Child(Type service, Type injectedInto, string description)
        {
            return new Context(Owner, service, null, null, this, injectedInto, description);
        }

        public Context ForService(Type service)
        {
            return new Context(Owner, service, Name, Parameters, Parent, InjectedInto, Description);
        }

        public Context WithBinding(Binding binding)
        {
            return new Context(Owner, Service, Name, Parameters.Concat(binding.Parameters), Parent, InjectedInto, Description)
            {
                Binding = binding,
            };
        }
    }
}
