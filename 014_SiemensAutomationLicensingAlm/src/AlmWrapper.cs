/*
 * Process-wide owner of the ALM API: building the single instance initializes the API globally,
 * and it hands out AlmSession objects that share its loader. It tracks the live sessions under one
 * lock. Sessions remove themselves through RemoveSession when disposed, and Dispose runs global
 * cleanup only once none is left, so sessions must be disposed before the wrapper.
 */
using Siemens.Automation.Basics.Licensing;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;

namespace Siemens.Automation.Licensing.Alm
{
    internal sealed class AlmWrapper : IDisposable
    {
        /// <summary>
        /// With PublicationOnly, threads racing on first access may each run the constructor, but
        /// all of them receive the single instance that is published first.
        /// </summary>
        private static readonly Lazy<AlmWrapper> s_Lazy = new Lazy<AlmWrapper>(() => new AlmWrapper(), LazyThreadSafetyMode.PublicationOnly);
        private readonly AlmAPILoader m_AlmApiLoader;
        private readonly object m_SyncObject = new object();
        private readonly ICollection<AlmSession> m_AlmSessions;

        public static AlmWrapper Instance => s_Lazy.Value;

        private AlmWrapper()
        {
            m_AlmApiLoader = AlmAPILoader.Instance();
            m_AlmApiLoader.AlmGlobalInit();
            m_AlmSessions = new Collection<AlmSession>();
        }

        public AlmSession CreateAlmSession()
        {
            lock (m_SyncObject)
            {
                var session = new AlmSession(m_AlmApiLoader, RemoveSession);
                m_AlmSessions.Add(session);
                return session;
            }
        }

        public void Dispose()
        {
            lock (m_SyncObject)
            {
                if (m_AlmSessions.Count > 0)
                {
                    return;
                }

                m_AlmApiLoader.AlmGlobalCleanup();
            }
        }

        private void RemoveSession(AlmSession session)
        {
            lock(m_SyncObject)
            {
                m_AlmSessions.Remove(session);
            }
        }
    }
}
