/*
 * A WCF service behavior that does its only work in ApplyDispatchBehavior. There it adds its one
 * error handler to every ChannelDispatcher of the host, so faults from all endpoints pass through
 * that handler. Validate and AddBindingParameters are left empty.
 */
using System;
using System.Collections.ObjectModel;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace Siemens.Automation.Multiuser.Server.Common.ErrorHandling
{
    /// <summary>
    /// Installs the server's error handler on every channel dispatcher of the host.
    /// </summary>
    public class ErrorHandlerBehavior : IServiceBehavior
    {
        private readonly IErrorHandler m_ErrorHandler;

        public ErrorHandlerBehavior(IErrorHandler errorHandler)
        {
            m_ErrorHandler = errorHandler ?? throw new ArgumentNullException(nameof(errorHandler));
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcherBase dispatcherBase in serviceHostBase.ChannelDispatchers)
            {
                // Only a ChannelDispatcher carries ErrorHandlers. The Contains check stops the
                // same handler instance from being added twice, for example when this method runs
                // again.
                if (dispatcherBase is ChannelDispatcher dispatcher && !dispatcher.ErrorHandlers.Contains(m_ErrorHandler))
                {
                    dispatcher.ErrorHandlers.Add(m_ErrorHandler);
                }
            }
        }
    }
}
