/*
 * Wraps the invoker of each operation it is attached to, so that a synchronous call runs with a
 * thread principal built by the configured policies. IsNeeded decides whether the behavior should
 * be attached. ApplyDispatchBehavior installs the Invoker wrapper. Invoker.Invoke calls
 * CreatePrincipal, which evaluates every policy against a fresh LocalEvaluationContext and reads
 * back the "Principal" property they set. The earlier principal is restored after the call, and
 * asynchronous calls are passed through without a principal.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IdentityModel.Claims;
using System.IdentityModel.Policy;
using System.Linq;
using System.Security.Principal;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;

namespace Siemens.Automation.Multiuser.Server.Common.Security
{
    /// <summary>
    /// Stands in for WCF's authorization pipeline where the runtime does not run it (Mono ignores
    /// ServiceAuthorizationBehavior, and without Windows transport security no caller identity
    /// arrives). Before each operation it evaluates the external authorization policies (e.g.
    /// AclRolesPolicy) for the identity of this server process, the only identity known here, and
    /// makes the principal they produce the thread principal of the call, as
    /// PrincipalPermissionMode.Custom does on Windows. So a call has a user name and a role.
    /// </summary>
    public sealed class LocalCallerAuthorization : IOperationBehavior
    {
        /// <summary>
        /// The policies evaluated, in their collection order, on every synchronous call.
        /// </summary>
        private readonly ReadOnlyCollection<IAuthorizationPolicy> m_Policies;

        public LocalCallerAuthorization(ServiceAuthorizationBehavior authorization)
        {
            // This constructor does no null check, but IsNeeded returns false for a null behavior
            // or an empty policy list.
            m_Policies = authorization.ExternalAuthorizationPolicies;
        }

        /// <summary>
        /// Needed where the runtime is Mono and custom policies are configured.
        /// </summary>
        public static bool IsNeeded(ServiceAuthorizationBehavior authorization)
        {
            // Mono is recognised by its Mono.Runtime type. All five conditions must hold, so with
            // the Windows runtime, another permission mode or no policies the result is false.
            return Type.GetType("Mono.Runtime") != null
                   && authorization != null
                   && authorization.PrincipalPermissionMode == PrincipalPermissionMode.Custom
                   && authorization.ExternalAuthorizationPolicies != null
                   && authorization.ExternalAuthorizationPolicies.Count > 0;
        }

        public void AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation)
        {
        }

        public void ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
        {
            // The original invoker becomes the inner one of the wrapper, so the operation itself
            // still runs unchanged.
            dispatchOperation.Invoker = new Invoker(dispatchOperation.Invoker, this);
        }

        public void Validate(OperationDescription operationDescription)
        {
        }

        internal IPrincipal CreatePrincipal()
        {
            // A new context per call, holding this process's identity, so no claims or properties
            // carry over from an earlier call.
            var context = new LocalEvaluationContext(WindowsIdentity.GetCurrent());
            foreach (var policy in m_Policies)
            {
                // Each policy starts with a null state and is evaluated once; the bool that
                // Evaluate returns is not used.
                object state = null;
                policy.Evaluate(context, ref state);
            }
            // A later policy that sets "Principal" replaces an earlier one's value. The result is
            // null if no policy set the property or its value is not an IPrincipal.
            return context.Properties.TryGetValue("Principal", out var principal) ? principal as IPrincipal : null;
        }

        private sealed class Invoker : IOperationInvoker
        {
            private readonly IOperationInvoker m_Inner;
            private readonly LocalCallerAuthorization m_Owner;

            public Invoker(IOperationInvoker inner, LocalCallerAuthorization owner)
            {
                m_Inner = inner;
                m_Owner = owner;
            }

            public bool IsSynchronous => m_Inner.IsSynchronous;

            public object[] AllocateInputs() => m_Inner.AllocateInputs();

            public object Invoke(object instance, object[] inputs, out object[] outputs)
            {
                var previous = Thread.CurrentPrincipal;
                // If no principal was produced, the thread keeps the principal it already had.
                Thread.CurrentPrincipal = m_Owner.CreatePrincipal() ?? previous;
                try
                {
                    return m_Inner.Invoke(instance, inputs, out outputs);
                }
                finally
                {
                    // Restored in finally, so the thread does not keep this call's principal
                    // afterwards, even when the operation throws.
                    Thread.CurrentPrincipal = previous;
                }
            }

            /// <summary>
            /// Forwarded unchanged, so an asynchronous operation does not get the principal that
            /// CreatePrincipal builds.
            /// </summary>
            public IAsyncResult InvokeBegin(object instance, object[] inputs, AsyncCallback callback, object state)
            {
                return m_Inner.InvokeBegin(instance, inputs, callback, state);
            }

            public object InvokeEnd(object instance, out object[] outputs, IAsyncResult result)
            {
                return m_Inner.InvokeEnd(instance, out outputs, result);
            }
        }

        /// <summary>
        /// Minimal evaluation context: it starts with the identity list under "Identities", counts
        /// added claim sets in Generation and drops expiration times.
        /// </summary>
        private sealed class LocalEvaluationContext : EvaluationContext
        {
            private readonly List<ClaimSet> m_ClaimSets = new List<ClaimSet>();
            private readonly Dictionary<string, object> m_Properties = new Dictionary<string, object>();
            private int m_Generation;

            public LocalEvaluationContext(WindowsIdentity identity)
            {
                // The list always holds exactly the one identity given to the constructor.
                m_Properties["Identities"] = new List<IIdentity> { identity };
            }

            public override ReadOnlyCollection<ClaimSet> ClaimSets => m_ClaimSets.AsReadOnly();

            public override int Generation => m_Generation;

            public override IDictionary<string, object> Properties => m_Properties;

            public override void AddClaimSet(IAuthorizationPolicy policy, ClaimSet claimSet)
            {
                m_ClaimSets.Add(claimSet);
                // Raised with every claim set added, so the generation changes whenever the claim
                // sets do.
                m_Generation++;
            }

            public override void RecordExpirationTime(DateTime expirationTime)
            {
            }
        }
    }
}
