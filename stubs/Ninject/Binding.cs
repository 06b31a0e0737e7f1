// Stand-in for the Ninject dependency-injection library, written from this code base's callers (Ninject is not served here).
// A registered binding and the fluent builders that fill it in.
using System;
using System.Collections.Generic;
using Ninject.Activation;
using Ninject.Parameters;
using Ninject.Syntax;

namespace Ninject
{
    internal sealed class Binding
    {
        public Binding(params Type[] services)
        {
            Services = services;
        }

        public Type[] Services { get; }

        /// <summary>Creates an instance; null means "construct the first service type".</summary>
        public Func<Context, object> Factory { get; set; }

        public string Name { get; set; }

        public Func<IContext, bool> Condition { get; set; }

        public bool Singleton { get; set; }

        /// <summary>The instance came from outside (ToConstant), so the kernel does not dispose it.</summary>
        public bool IsConstant { get; set; }

        public List<IParameter> Parameters { get; } = new List<IParameter>();

        public bool HasInstance { get; set; }

        public object Instance { get; set; }
    }

    internal sealed class BindingBuilder<T> : IBindingToSyntax<T>, IBindingOptionsSyntax<T>
    {
        private readonly Binding m_Binding;

        public BindingBuilder(Binding binding)
        {
            m_Binding = binding;
        }

        public IBindingOptionsSyntax<T> To<TImplementation>() where TImplementation : T
        {
            m_Binding.Factory = context => context.Owner.Construct(typeof(TImplementation), context);
            return this;
        }

        public IBindingOptionsSyntax<T> ToSelf()
        {
            return To<T>();
        }

        public IBindingOptionsSyntax<T> ToConstant(T value)
        {
            m_Binding.Factory = context => value;
            m_Binding.IsConstant = true;
            m_Binding.Singleton = true;
            return this;
        }

        public IBindingOptionsSyntax<T> ToMethod(Func<IContext, T> method)
        {
            if (method == null) throw new ArgumentNullException(nameof(method));
            m_Binding.Factory = context => method(context);
            return this;
        }

        public IBindingOptionsSyntax<T> ToProvider<TProvider>() where TProvider : IProvider
        {
            m_Binding.Factory = context =>
            {
                var request = context.Child(typeof(TProvider), null, $"Provider {typeof(TProvider).Name} for {StandardKernel.Describe(context.Service)}");
                return ((IProvider)context.Owner.Resolve(request, false)).Create(context);
            };
            return this;
        }

        public IBindingOptionsSyntax<T> InSingletonScope()
        {
            m_Binding.Singleton = true;
            return this;
        }

        public IBindingOptionsSyntax<T> Named(string name)
        {
            m_Binding.Name = name;
            return this;
        }

        public IBindingOptionsSyntax<T> WhenInjectedInto<TParent>()
        {
            m_Binding.Condition = context => context.InjectedInto != null && typeof(TParent).IsAssignableFrom(context.InjectedInto);
            return this;
        }

        public IBindingOptionsSyntax<T> WithConstructorArgument<TValue>(TValue value)
        {
            m_Binding.Parameters.Add(new TypeMatchingConstructorArgument(typeof(TValue), value));
            return this;
        }
    }

    internal sealed class BindingBuilder<T1, T2> : IBindingToSyntax<T1, T2>
    {
        private readonly Binding m_Binding;

        public BindingBuilder(Binding binding)
        {
            m_Binding = binding;
        }

        public IBindingOptionsSyntax<TImplementation> To<TImplementation>() where TImplementation : T1, T2
        {
            return new BindingBuilder<TImplementation>(m_Binding).ToSelf();
        }
    }
}
