using log4net;
using Ninject.Activation;
using System.Collections.ObjectModel;
using System.IdentityModel.Policy;
using System.ServiceModel.Description;

namespace Siemens.Automation.Multiuser.Server.Common.Security
{
    /// <summary>   The service authorization behavior provider. </summary>
    public class ServiceAuthorizationBehaviorProvider : Provider<ServiceAuthorizationBehavior>
    {
        private readonly IAuthorizationPolicy m_Policy;
        private readonly ILog m_Log;

        /// <summary>   Initializes a new instance of the <see cref="ServiceAuthorizationBehaviorProvider"/> class. </summary>
        ///
        /// <param name="policy">   The policy. </param>
        /// <param name="log">      The log. </param>
        public ServiceAuthorizationBehaviorProvider(IAuthorizationPolicy policy, ILog log)
        {
            m_Policy = policy;
            m_Log = log;
        }

        /// <summary>   Creates an instance. </summary>
        ///
        /// <param name="context">  The context. </param>
        ///
        /// <returns>   The created service authorization behavior. </returns>
        protected override ServiceAuthorizationBehavior CreateInstance(IContext context)
        {
            // Logged on every behavior the provider creates, not once per policy.
            m_Log.Debug("Authorization policy was created.");

            var behavior = new ServiceAuthorizationBehavior();
            // The injected policy is the only external policy, so authorization depends on it
            // alone.
            behavior.ExternalAuthorizationPolicies = new ReadOnlyCollection<IAuthorizationPolicy>(new IAuthorizationPolicy[] { m_Policy });
            // Custom mode is what makes WCF use the principal the policy places in the evaluation
            // context.
            behavior.PrincipalPermissionMode = PrincipalPermissionMode.Custom;

            return behavior;
        }
    } /* cls */
} /* ns */
