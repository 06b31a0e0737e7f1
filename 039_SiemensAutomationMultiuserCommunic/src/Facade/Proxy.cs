using System;
using System.Net;
using System.ServiceModel;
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
        private readonly ChannelFactory<TContract> m_Factory;
        private readonly object m_Lock = new object();
        private TContract m_Channel;

        public Proxy(System.ServiceModel.Channels.Binding binding, Uri address, NetworkCredential credential)
        {
            m_Factory = new ChannelFactory<TContract>(binding, new EndpointAddress(address));
            if (credential != null)
            {
                m_Factory.Credentials.Windows.ClientCredential = credential;
                m_Factory.Credentials.UserName.UserName = credential.UserName;
                m_Factory.Credentials.UserName.Password = credential.Password;
            }
        }

        public Uri Address => m_Factory.Endpoint.Address.Uri;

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
                    m_Channel = m_Factory.CreateChannel();
                }
                return m_Channel;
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
