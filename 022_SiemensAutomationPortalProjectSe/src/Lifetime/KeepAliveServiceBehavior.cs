/*
 * Service behavior that attaches the shared KeepAliveOperationBehavior to each endpoint operation
 * whose synchronous method carries KeepAliveAttribute, and republishes that behavior's KeepAlive
 * event as its own. A call travels from the wrapped invoker through the operation behavior's event
 * to OnKeepAlive, and from there to this class's subscribers. The constructor subscribes and
 * Dispose unsubscribes, so a disposed instance stops relaying calls.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using log4net;
using Siemens.Automation.Project.Server.ServiceContract;

namespace Siemens.Automation.Portal.Project.Server.Lifetime
{
    internal class KeepAliveServiceBehavior : IServiceBehavior, IDisposable
    {
        private readonly KeepAliveOperationBehavior m_KeepAliveOperationBehavior;
        private readonly ILog m_Log;

        public event EventHandler<EventArgs> KeepAlive;

        public KeepAliveServiceBehavior(KeepAliveOperationBehavior keepAliveOperationBehavior, ILog log)
        {
            m_KeepAliveOperationBehavior = keepAliveOperationBehavior;
            m_Log = log;

            m_KeepAliveOperationBehavior.KeepAlive += OnKeepAlive;
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            if (serviceDescription == null)
            {
                throw new ArgumentNullException("serviceDescription");
            }

            if (serviceHostBase == null)
            {
                throw new ArgumentNullException("serviceHostBase");
            }

            // Gathers the operations of every endpoint in the host's own description and keeps
            // only those marked for keep-alive.
            var operations = serviceHostBase.Description.Endpoints
                .SelectMany(ep => ep.Contract.Operations)
                .Where(HasKeepAliveAttribute);

            foreach (var od in operations)
            {
                od.Behaviors.Add(m_KeepAliveOperationBehavior);
                m_Log.Debug("[KeepAlive] operation behavior was applied to contract [" + od.DeclaringContract.Name + "] operation [" + od.Name + "].");
            }
        }

        private static bool HasKeepAliveAttribute(OperationDescription od)
        {
            // An operation without a synchronous method, such as a task-based one, is never
            // marked.
            if (od?.SyncMethod == null)
            {
                return false;
            }

            // The false argument stops the search at this method, so an attribute found only on an
            // inherited base method is not seen.
            return od.SyncMethod.GetCustomAttributes(typeof(KeepAliveAttribute), false).Any();
        }

        public void Dispose()
        {
            m_KeepAliveOperationBehavior.KeepAlive -= OnKeepAlive;
        }

        private void OnKeepAlive(object sender, EventArgs e)
        {
            KeepAlive?.Invoke(this, EventArgs.Empty);
        }
    }
}
