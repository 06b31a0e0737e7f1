using System;
using System.Collections.ObjectModel;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using Ninject.Activation;

namespace Siemens.Automation.Multiuser.Server.Common.Security.Audit
{
    /// <summary>
    /// Makes a host write failed authentications and authorizations to the Application event log.
    /// A failing audit write never fails the call. Where the runtime has no security audit (Mono:
    /// ServiceSecurityAuditBehavior is not implemented and fails the opening of a host) the host
    /// gets a behavior that audits nothing; there is no Windows authentication to audit there.
    /// </summary>
    public class SecurityAuditBehaviorProvider : Provider<IServiceBehavior>
    {
        protected override IServiceBehavior CreateInstance(IContext context)
        {
            if (Type.GetType("Mono.Runtime") != null)
            {
                return new NoSecurityAudit();
            }

            return new ServiceSecurityAuditBehavior
            {
                AuditLogLocation = AuditLogLocation.Application,
                MessageAuthenticationAuditLevel = AuditLevel.Failure,
                ServiceAuthorizationAuditLevel = AuditLevel.Failure,
                SuppressAuditFailure = true,
            };
        }

        private sealed class NoSecurityAudit : IServiceBehavior
        {
            public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
            {
            }

            public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
            {
            }

            public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
            {
            }
        }
    }
}
