/*
 * Operation behavior that, when the dispatcher is built, replaces the operation's invoker with a
 * KeepAliveOperationInvoker, so every incoming call first raises KeepAlive. One instance can be
 * attached to several operations, and its single event then reports calls to any of them.
 */
using System;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace Siemens.Automation.Portal.Project.Server.Lifetime
{
    internal class KeepAliveOperationBehavior : IOperationBehavior
    {
        public event EventHandler<EventArgs> KeepAlive;

        public void AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation)
        {
        }

        public void ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
        {
            if (dispatchOperation == null)
            {
                throw new ArgumentNullException("dispatchOperation");
            }

            // Wraps the existing invoker, so the real operation still runs after the callback.
            dispatchOperation.Invoker = new KeepAliveOperationInvoker(dispatchOperation.Invoker, InvokeKeepAlive);
        }

        public void Validate(OperationDescription operationDescription)
        {
        }

        protected virtual void InvokeKeepAlive()
        {
            KeepAlive?.Invoke(this, EventArgs.Empty);
        }
    }
}
