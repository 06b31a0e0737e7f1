/*
 * Decorating invoker that runs the keep-alive callback before handing synchronous and
 * begin-asynchronous calls to the inner invoker. Input allocation, InvokeEnd and IsSynchronous
 * pass straight through. The callback runs on the dispatching thread, so an exception thrown by it
 * stops the operation from being invoked.
 */
using System;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;

namespace Siemens.Automation.Portal.Project.Server.Lifetime
{
    internal class KeepAliveOperationInvoker : IOperationInvoker
    {
        private readonly IOperationInvoker m_Inner;
        private readonly Action m_KeepAlive;

        public KeepAliveOperationInvoker(IOperationInvoker inner, Action keepAlive)
        {
            m_Inner = inner;
            m_KeepAlive = keepAlive;
        }

        public object[] AllocateInputs()
        {
            return m_Inner.AllocateInputs();
        }

        public object Invoke(object instance, object[] inputs, out object[] outputs)
        {
            // Activity is counted before the call, even if the operation later fails.
            m_KeepAlive();
            return m_Inner.Invoke(instance, inputs, out outputs);
        }

        public IAsyncResult InvokeBegin(object instance, object[] inputs, AsyncCallback callback, object state)
        {
            m_KeepAlive();
            return m_Inner.InvokeBegin(instance, inputs, callback, state);
        }

        public object InvokeEnd(object instance, out object[] outputs, IAsyncResult result)
        {
            // No callback here, because the asynchronous call was already counted in InvokeBegin.
            return m_Inner.InvokeEnd(instance, out outputs, result);
        }

        public bool IsSynchronous
        {
            get { return m_Inner.IsSynchronous; }
        }
    }
}
