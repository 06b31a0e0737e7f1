using System;
using System.Net;
using System.ServiceModel;
using System.Runtime.ExceptionServices;
using System.Threading;
using Siemens.Automation.Multiuser.Communication.Common.Proxies;

namespace Siemens.Automation.Multiuser.Communication.Facade
{
    /// <summary>
    /// One service endpoint of a server: the channel factory and a channel that is reused while it
    /// is usable. A channel that faults is dropped, so the next call opens a new one.
    /// </summary>
    internal sealed class Proxy<TContract> : IDisposable
        where TContract : class
    {
        private readonly System.ServiceModel.Channels.Binding m_Binding;
        private readonly NetworkCredential m_Credential;
        private readonly object m_Lock = new object();
        private ChannelFactory<TContract> m_Factory;
        private TContract m_Channel;

        public Proxy(System.ServiceModel.Channels.Binding binding, Uri address, NetworkCredential credential)
        {
            m_Binding = binding;
            Address = address;
            m_Credential = credential;
            m_Factory = CreateFactory();
        }

        /// <summary>
        /// A channel factory for the endpoint.
        /// </summary>
        private ChannelFactory<TContract> CreateFactory()
        {
            var factory = new ChannelFactory<TContract>(m_Binding, new EndpointAddress(Address));
            if (m_Credential != null)
            {
                factory.Credentials.Windows.ClientCredential = m_Credential;
                factory.Credentials.UserName.UserName = m_Credential.UserName;
                factory.Credentials.UserName.Password = m_Credential.Password;
            }
            return factory;
        }

        public Uri Address { get; }

        public TResult Invoke<TResult>(Func<TContract, TResult> call)
        {
            var channel = GetChannel();
            try
            {
                return call(channel);
            }
            catch (Exception e)
            {
                Drop(channel, e is FaultException);
                throw;
            }
        }

        public void Invoke(Action<TContract> call)
        {
            Invoke(channel =>
            {
                call(channel);
                return true;
            });
        }

        private TContract GetChannel()
        {
            lock (m_Lock)
            {
                if (m_Channel == null || !((ICommunicationObject)m_Channel).IsUsable())
                {
                    if (m_Channel != null)
                    {
                        ((ICommunicationObject)m_Channel).CloseOrAbort();
                    }
                    m_Channel = OpenChannel();
                }
                return m_Channel;
            }
        }

        /// <summary>
        /// Opens a new channel on a thread of its own (Mono's net.tcp open leaves a transaction
        /// scope on its thread). Mono's net.tcp listener can lose a connection it has accepted; the
        /// client then waits for the answer to its preamble without end. An open that has not ended
        /// within the binding's open timeout is aborted and made once more, with a new factory,
        /// since under Mono aborting a channel disposes its factory's inner channel factory.
        /// </summary>
        private TContract OpenChannel()
        {
            for (int attempt = 1; ; attempt++)
            {
                var channel = m_Factory.CreateChannel();
                var communicationObject = (ICommunicationObject)channel;
                Exception failure = null;
                var opener = new Thread(() =>
                {
                    try
                    {
                        communicationObject.Open();
                    }
                    catch (Exception e)
                    {
                        failure = e;
                    }
                })
                { IsBackground = true, Name = "Open " + Address };
                opener.Start();
                bool opened = opener.Join(m_Binding.OpenTimeout);
                if (opened && failure == null)
                {
                    return channel;
                }
                communicationObject.Abort();
                m_Factory.Abort();
                m_Factory = CreateFactory();
                if (opened)
                {
                    ExceptionDispatchInfo.Capture(failure).Throw();
                }
                if (attempt == 2)
                {
                    throw new TimeoutException($"The channel to {Address} did not open within {m_Binding.OpenTimeout}.");
                }
            }
        }

        /// <summary>
        /// A fault the service sent leaves the channel usable; any other failure drops it.
        /// </summary>
        private void Drop(TContract channel, bool isServiceFault)
        {
            lock (m_Lock)
            {
                if (ReferenceEquals(channel, m_Channel) && (!isServiceFault || !((ICommunicationObject)channel).IsUsable()))
                {
                    ((ICommunicationObject)channel).Abort();
                    m_Channel = null;
                    m_Factory.Abort();
                    m_Factory = CreateFactory();
                }
            }
        }

        public void Dispose()
        {
            lock (m_Lock)
            {
                if (m_Channel != null)
                {
                    ((ICommunicationObject)m_Channel).CloseOrAbort();
                    m_Channel = null;
                }
            }
            m_Factory.CloseOrAbort();
        }
    }
}
