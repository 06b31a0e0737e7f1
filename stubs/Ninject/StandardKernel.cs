// Stand-in for the Ninject dependency-injection library, written from this code base's callers (Ninject is not served here).
// The kernel: holds bindings, picks them for requests and builds instances by constructor, property
// and method injection, then calls IInitializable.Initialize().
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Text;
using Ninject.Activation;
using Ninject.Modules;
using Ninject.Parameters;
using Ninject.Syntax;

namespace Ninject
{
    public class StandardKernel : IKernel
    {
        private const BindingFlags DeclaredInstance =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly object s_Activated = new object();
        private static readonly ConcurrentDictionary<Type, MemberInfo[]> s_InjectMembers = new ConcurrentDictionary<Type, MemberInfo[]>();

        private readonly Dictionary<Type, List<Binding>> m_Bindings = new Dictionary<Type, List<Binding>>();
        private readonly ConcurrentDictionary<Type, Binding> m_ImplicitBindings = new ConcurrentDictionary<Type, Binding>();
        private readonly ConditionalWeakTable<object, object> m_Activated = new ConditionalWeakTable<object, object>();
        private readonly List<IDisposable> m_OwnedSingletons = new List<IDisposable>();
        private bool m_Disposed;

        public StandardKernel(params INinjectModule[] modules)
        {
            // The kernel resolves itself for IKernel, IResolutionRoot and IBindingRoot.
            AddBinding(new Binding(typeof(IKernel), typeof(IResolutionRoot), typeof(IBindingRoot), GetType())
            {
                Factory = context => this,
                IsConstant = true,
                Singleton = true,
            });
            Load(modules);
        }

        public void Load(params INinjectModule[] modules)
        {
            foreach (var module in modules ?? new INinjectModule[0])
            {
                module.OnLoad(this);
            }
        }

        public void Load<TModule>() where TModule : INinjectModule, new()
        {
            Load(new TModule());
        }

        public IBindingToSyntax<T> Bind<T>()
        {
            return new BindingBuilder<T>(AddBinding(new Binding(typeof(T))));
        }

        public IBindingToSyntax<T1, T2> Bind<T1, T2>()
        {
            return new BindingBuilder<T1, T2>(AddBinding(new Binding(typeof(T1), typeof(T2))));
        }

        public object Resolve(Type service, string name, IReadOnlyList<IParameter> parameters, bool optional)
        {
            return Resolve(Request(service, name, parameters), optional);
        }

        public IEnumerable<object> ResolveAll(Type service, string name, IReadOnlyList<IParameter> parameters)
        {
            return ResolveAll(Request(service, name, parameters));
        }

        /// <summary>Drops all bindings and disposes the IDisposable singletons the kernel created, newest first.</summary>
        public void Dispose()
        {
            IDisposable[] owned;
            lock (m_OwnedSingletons)
            {
                if (m_Disposed) return;
                m_Disposed = true;
                owned = m_OwnedSingletons.ToArray();
                m_OwnedSingletons.Clear();
            }
            lock (m_Bindings)
            {
                m_Bindings.Clear();
            }
            foreach (var disposable in owned.Reverse())
            {
                disposable.Dispose();
            }
        }

        internal object Resolve(Context request, bool optional)
        {
            var bindings = Match(request, true);
            if (bindings.Count > 1)
            {
                throw Fail(request, "more than one matching binding is available");
            }
            if (bindings.Count == 1)
            {
                return Activate(bindings[0], request);
            }
            var element = ElementType(request.Service);
            if (element != null)
            {
                return ToCollection(request.Service, element, ResolveAll(request.ForService(element)));
            }
            if (request.Name == null && IsSelfBindable(request.Service))
            {
                return Activate(m_ImplicitBindings.GetOrAdd(request.Service, type => new Binding(type)), request);
            }
            if (optional)
            {
                return null;
            }
            throw Fail(request, "no matching binding is available, and the type is not self-bindable");
        }

        internal object Construct(Type type, Context context)
        {
            if (!IsSelfBindable(type))
            {
                throw Fail(context, $"{Describe(type)} cannot be constructed (interface, abstract class or not a class)");
            }
            var constructor = SelectConstructor(type, context);
            var arguments = constructor.GetParameters()
                .Select(p => ResolveArgument(p, type, context, $"parameter {p.Name} of constructor of type {Describe(type)}", true))
                .ToArray();
            return Invoke(() => constructor.Invoke(arguments));
        }

        internal static string Describe(Type type)
        {
            if (!type.IsGenericType) return type.Name;
            var tick = type.Name.IndexOf('`');
            var name = tick < 0 ? type.Name : type.Name.Substring(0, tick);
            return $"{name}<{string.Join(", ", type.GetGenericArguments().Select(Describe))}>";
        }

        private Context Request(Type service, string name, IReadOnlyList<IParameter> parameters)
        {
            if (service == null) throw new ArgumentNullException(nameof(service));
            lock (m_OwnedSingletons)
            {
                if (m_Disposed) throw new ObjectDisposedException(GetType().Name);
            }
            return new Context(this, service, name, parameters, null, null, $"Request for {Describe(service)}");
        }

        private Binding AddBinding(Binding binding)
        {
            lock (m_Bindings)
            {
                foreach (var service in binding.Services)
                {
                    if (!m_Bindings.TryGetValue(service, out var list))
                    {
                        m_Bindings[service] = list = new List<Binding>();
                    }
                    list.Add(binding);
                }
            }
            return binding;
        }

        /// <summary>
        /// The bindings for the request's service and name whose condition holds. For a single instance,
        /// matching conditional bindings take precedence over unconditional ones.
        /// </summary>
        private List<Binding> Match(Context request, bool unique)
        {
            Binding[] candidates;
            lock (m_Bindings)
            {
                candidates = m_Bindings.TryGetValue(request.Service, out var list) ? list.ToArray() : new Binding[0];
            }
            var matches = candidates
                .Where(b => request.Name == null || b.Name == request.Name)
                .Where(b => b.Condition == null || b.Condition(request))
                .ToList();
            return unique && matches.Any(b => b.Condition != null) ? matches.Where(b => b.Condition != null).ToList() : matches;
        }

        private bool CanResolve(Context request)
        {
            return Match(request, false).Count > 0 || ElementType(request.Service) != null
                || (request.Name == null && IsSelfBindable(request.Service));
        }

        private List<object> ResolveAll(Context request)
        {
            return Match(request, false).Select(binding => Activate(binding, request)).ToList();
        }

        private object Activate(Binding binding, Context request)
        {
            var context = request.WithBinding(binding);
            for (var ancestor = context.Parent; ancestor != null; ancestor = ancestor.Parent)
            {
                if (ancestor.Binding == binding) throw Fail(context, "a cyclical dependency was detected");
            }
            if (!binding.Singleton)
            {
                return Create(binding, context);
            }
            lock (binding)
            {
                if (!binding.HasInstance)
                {
                    binding.Instance = Create(binding, context);
                    binding.HasInstance = true;
                    if (!binding.IsConstant && binding.Instance is IDisposable disposable)
                    {
                        lock (m_OwnedSingletons)
                        {
                            if (!m_OwnedSingletons.Contains(disposable)) m_OwnedSingletons.Add(disposable);
                        }
                    }
                }
                return binding.Instance;
            }
        }

        private object Create(Binding binding, Context context)
        {
            var instance = binding.Factory != null ? binding.Factory(context) : Construct(binding.Services[0], context);
            if (instance == null)
            {
                throw Fail(context, "the binding produced null");
            }
            if (!context.Service.IsInstanceOfType(instance))
            {
                throw Fail(context, $"the binding produced a {Describe(instance.GetType())}, which is not a {Describe(context.Service)}");
            }
            Inject(instance, context);
            return instance;
        }

        /// <summary>Property and method injection, then Initialize(); done once per instance.</summary>
        private void Inject(object instance, Context context)
        {
            var type = instance.GetType();
            if (type.IsValueType || instance is string) return;
            lock (m_Activated)
            {
                if (m_Activated.TryGetValue(instance, out _)) return;
                m_Activated.Add(instance, s_Activated);
            }
            foreach (var member in s_InjectMembers.GetOrAdd(type, FindInjectMembers))
            {
                if (member is PropertyInfo property)
                {
                    var request = context.Child(property.PropertyType, type, $"Injection of dependency {Describe(property.PropertyType)} into property {property.Name} of type {Describe(type)}");
                    var value = Resolve(request, Attribute.IsDefined(property, typeof(OptionalAttribute)));
                    if (value != null) Invoke(() => { property.SetValue(instance, value); return null; });
                }
                else if (member is MethodInfo method)
                {
                    var arguments = method.GetParameters()
                        .Select(p => ResolveArgument(p, type, context, $"parameter {p.Name} of method {method.Name} of type {Describe(type)}", false))
                        .ToArray();
                    Invoke(() => method.Invoke(instance, arguments));
                }
            }
            (instance as IInitializable)?.Initialize();
        }

        private object ResolveArgument(ParameterInfo parameter, Type owner, Context context, string target, bool useParameters)
        {
            var supplied = useParameters ? context.Parameters.FirstOrDefault(p => p.AppliesTo(parameter)) : null;
            if (supplied != null)
            {
                return supplied.GetValue(context);
            }
            var request = context.Child(parameter.ParameterType, owner, $"Injection of dependency {Describe(parameter.ParameterType)} into {target}");
            var value = Resolve(request, IsOptional(parameter));
            if (value != null) return value;
            if (parameter.HasDefaultValue) return parameter.DefaultValue;
            return parameter.ParameterType.IsValueType ? Activator.CreateInstance(parameter.ParameterType) : null;
        }

        /// <summary>
        /// The constructor marked [Inject]; otherwise the public constructor with the most parameters that
        /// can be supplied, preferring constructors whose every parameter can be supplied.
        /// </summary>
        private ConstructorInfo SelectConstructor(Type type, Context context)
        {
            // Non-public constructors are considered here, both when marked [Inject] and as the
            // fallback when no public one exists. Ninject, with its default of InjectNonPublic
            // off, looks only at public constructors and fails when there is none.
            var all = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var marked = all.Where(c => c.IsDefined(typeof(InjectAttribute), false)).ToArray();
            if (marked.Length > 1) throw Fail(context, $"{Describe(type)} has more than one constructor marked [Inject]");
            if (marked.Length == 1) return marked[0];
            var candidates = all.Where(c => c.IsPublic).ToArray();
            if (candidates.Length == 0) candidates = all;
            if (candidates.Length == 0) throw Fail(context, $"{Describe(type)} has no constructor");
            return candidates
                .OrderByDescending(c => Score(c, type, context))
                .ThenByDescending(c => c.GetParameters().Length)
                .First();
        }

        private int Score(ConstructorInfo constructor, Type type, Context context)
        {
            var score = 0;
            foreach (var parameter in constructor.GetParameters())
            {
                if (context.Parameters.Any(p => p.AppliesTo(parameter))
                    || CanResolve(context.Child(parameter.ParameterType, type, null)))
                {
                    score++;
                }
                else if (!IsOptional(parameter))
                {
                    return -1;
                }
            }
            return score;
        }

        private static bool IsOptional(ParameterInfo parameter)
        {
            return parameter.HasDefaultValue || parameter.IsDefined(typeof(OptionalAttribute), false);
        }

        private static bool IsSelfBindable(Type type)
        {
            return type.IsClass && !type.IsAbstract && !type.IsArray && !type.ContainsGenericParameters
                && type != typeof(string) && !typeof(Delegate).IsAssignableFrom(type);
        }

        /// <summary>The element type when the service is T[] or a generic collection interface of T (or List of T).</summary>
        private static Type ElementType(Type service)
        {
            if (service.IsArray) return service.GetArrayRank() == 1 ? service.GetElementType() : null;
            if (!service.IsGenericType) return null;
            var definition = service.GetGenericTypeDefinition();
            var collections = new[]
            {
                typeof(IEnumerable<>), typeof(ICollection<>), typeof(IList<>),
                typeof(IReadOnlyCollection<>), typeof(IReadOnlyList<>), typeof(List<>),
            };
            return collections.Contains(definition) ? service.GetGenericArguments()[0] : null;
        }

        private static object ToCollection(Type service, Type element, List<object> items)
        {
            var array = Array.CreateInstance(element, items.Count);
            for (var i = 0; i < items.Count; i++)
            {
                array.SetValue(items[i], i);
            }
            return service.IsGenericType && service.GetGenericTypeDefinition() == typeof(List<>)
                ? Activator.CreateInstance(service, array)
                : array;
        }

        /// <summary>Properties (with a setter) and methods marked [Inject], any visibility, base classes first.</summary>
        private static MemberInfo[] FindInjectMembers(Type type)
        {
            var members = new List<MemberInfo>();
            var seen = new HashSet<MethodInfo>();
            for (var current = type; current != null && current != typeof(object); current = current.BaseType)
            {
                var declared = new List<MemberInfo>();
                // DeclaredInstance includes NonPublic, so private [Inject] properties and methods
                // are injected too. Ninject, with its default of InjectNonPublic off, injects only
                // public members.
                foreach (var member in current.GetMembers(DeclaredInstance))
                {
                    var key = member is PropertyInfo property && property.GetIndexParameters().Length == 0
                        ? property.GetSetMethod(true)
                        : member as MethodInfo;
                    if (key != null && Attribute.IsDefined(member, typeof(InjectAttribute)) && seen.Add(key.GetBaseDefinition()))
                    {
                        declared.Add(member);
                    }
                }
                members.InsertRange(0, declared);
            }
            return members.ToArray();
        }

        private static object Invoke(Func<object> call)
        {
            try
            {
                return call();
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        private static ActivationException Fail(Context context, string reason)
        {
            var name = context.Name == null ? string.Empty : $" named \"{context.Name}\"";
            var text = new StringBuilder($"Error activating {Describe(context.Service)}{name}: {reason}.");
            text.AppendLine().Append("Activation path:");
            var path = new List<string>();
            for (var current = context; current != null; current = current.Parent)
            {
                path.Add(current.Description);
            }
            for (var i = 0; i < path.Count; i++)
            {
                text.AppendLine().Append($"  {path.Count - i}) {path[i]}");
            }
            return new ActivationException(text.ToString());
        }
    }
}
