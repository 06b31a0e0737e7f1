/*
 * Wraps one WCF ServiceHost for one service object with an open and close cycle. Open builds a
 * fresh host each time: it forces the single service instance, ties exception details to debug
 * mode, swaps in the given behaviors, and adds every endpoint with the shared binding. When
 * LocalCallerAuthorization.IsNeeded says so, it also adds that operation behavior. The host is
 * kept in m_Host only after it opened successfully. Close clears m_Host and aborts the host when a
 * graceful close fails. GetUriLines is a separate static helper that lists the machine addresses
 * for a transport and port.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Description;
using log4net;
using Siemens.Automation.Multiuser.Communication.Common.Binding;
using Siemens.Automation.Multiuser.Server.Common.Security;

namespace Siemens.Automation.Multiuser.Server.Common.Hosting
{
    /// <summary>
    /// Opens and closes a WCF ServiceHost for one service object: its endpoints below
    /// "scheme://localhost:port/hostPath/", the given service behaviors and the binding.
    /// </summary>
    public class HostBox
    {
        private readonly HostConfig m_Config;
        private readonly object m_ServiceInstance;
        private readonly IServiceBehavior[] m_Behaviors;
        private readonly System.ServiceModel.Channels.Binding m_Binding;
        private readonly ILog m_Log;
        /// <summary>
        /// Null while closed. It is set only after host.Open succeeds, so after Close a new Open
        /// builds a new host.
        /// </summary>
        private ServiceHost m_Host;

        public HostBox(HostConfig config, object serviceInstance, IServiceBehavior[] behaviors, System.ServiceModel.Channels.Binding binding, ILog log)
        {
            m_Config = config ?? throw new ArgumentNullException(nameof(config));
            m_ServiceInstance = serviceInstance ?? throw new ArgumentNullException(nameof(serviceInstance));
            // A null behaviors array is treated as no extra behaviors.
            m_Behaviors = behaviors ?? new IServiceBehavior[0];
            m_Binding = binding ?? throw new ArgumentNullException(nameof(binding));
            m_Log = log ?? throw new ArgumentNullException(nameof(log));
        }

        public Uri BaseAddress => new UriBuilder(m_Config.BindingType.ToScheme(), "localhost", m_Config.PortNumber, m_Config.HostPath.TrimEnd('/') + "/").Uri;

        public virtual void Open()
        {
            // A second Open without an intervening Close throws.
            if (m_Host != null)
            {
                throw new InvalidOperationException("The host is already open.");
            }

            // A ServiceHost built around an existing object must use InstanceContextMode.Single,
            // or WCF refuses to open it.
            var host = new ServiceHost(m_ServiceInstance, BaseAddress);
            // One service object answers every call.
            var serviceBehavior = host.Description.Behaviors.Find<ServiceBehaviorAttribute>();
            serviceBehavior.InstanceContextMode = InstanceContextMode.Single;

            var debugBehavior = host.Description.Behaviors.Find<ServiceDebugBehavior>();
            if (debugBehavior == null)
            {
                debugBehavior = new ServiceDebugBehavior();
                host.Description.Behaviors.Add(debugBehavior);
            }
            // The debug behavior may be missing, so it is added. Fault details are then exposed
            // only in debug mode.
            debugBehavior.IncludeExceptionDetailInFaults = m_Config.IsDebugMode;

            foreach (var behavior in m_Behaviors)
            {
                // A behavior of a kind the host already has (e.g. ServiceAuthorizationBehavior)
                // replaces it.
                var existing = host.Description.Behaviors.Where(x => x.GetType() == behavior.GetType()).ToArray();
                foreach (var old in existing)
                {
                    host.Description.Behaviors.Remove(old);
                }
                host.Description.Behaviors.Add(behavior);
            }

            // This runs after the replacement loop, so a ServiceAuthorizationBehavior passed in
            // m_Behaviors is the one consulted here.
            var authorization = host.Description.Behaviors.Find<ServiceAuthorizationBehavior>();
            bool localCaller = LocalCallerAuthorization.IsNeeded(authorization);
            foreach (var endpoint in m_Config.Endpoints)
            {
                var serviceEndpoint = host.AddServiceEndpoint(endpoint.ContractType, m_Binding, endpoint.Path);
                // If any operation of this contract already has LocalCallerAuthorization, none is
                // added. Operations therefore never get a second instance.
                if (localCaller && !serviceEndpoint.Contract.Operations.Any(x => x.Behaviors.Contains(typeof(LocalCallerAuthorization))))
                {
                    foreach (var operation in serviceEndpoint.Contract.Operations)
                    {
                        operation.Behaviors.Add(new LocalCallerAuthorization(authorization));
                    }
                }
            }

            try
            {
                host.Open();
            }
            catch
            {
                // A failed open is aborted to release its resources. m_Host stays null, so Open
                // can be tried again.
                host.Abort();
                throw;
            }

            m_Host = host;
            foreach (var endpoint in host.Description.Endpoints)
            {
                m_Log.InfoFormat("Service endpoint [{0}] opened at [{1}].", endpoint.Contract.Name, endpoint.Address.Uri);
            }
        }

        public virtual void Close()
        {
            var host = m_Host;
            // m_Host is cleared before closing, so a second Close, or Close on a box that never
            // opened, just returns.
            m_Host = null;
            if (host == null)
            {
                return;
            }

            try
            {
                // Close can throw CommunicationException or TimeoutException; either one falls
                // back to Abort. Other exceptions propagate with m_Host already cleared.
                host.Close();
            }
            catch (CommunicationException e)
            {
                m_Log.WarnFormat("Service host could not be closed gracefully, aborting it: {0}", e.Message);
                host.Abort();
            }
            catch (TimeoutException e)
            {
                m_Log.WarnFormat("Service host could not be closed gracefully, aborting it: {0}", e.Message);
                host.Abort();
            }
            m_Log.Info("Service host closed.");
        }

        /// <summary>
        /// The service behavior of the given type among those the host was built with.
        /// </summary>
        public T FindBehavior<T>() where T : class, IServiceBehavior
        {
            // Searches only the behaviors given to the constructor, not the ones the host adds
            // itself. Returns null when none matches.
            return m_Behaviors.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// The addresses by which clients reach a server with this transport and port: one line
        /// per name of this machine.
        /// </summary>
        public static IEnumerable<string> GetUriLines(BindingType bindingType, int port)
        {
            // Starts with the machine name and adds the DNS full name only if it differs ignoring
            // case. "PC1" with "PC1.domain" gives two lines; "PC1" with "pc1" gives one.
            var names = new List<string> { Environment.MachineName };
            try
            {
                var fullName = Dns.GetHostEntry(Environment.MachineName).HostName;
                if (!names.Contains(fullName, StringComparer.OrdinalIgnoreCase))
                {
                    names.Add(fullName);
                }
            }
            catch (System.Net.Sockets.SocketException)
            {
                // Without name resolution only the machine name is shown.
            }

            // The sequence is built lazily. Each entry holds only scheme, name and port, with no
            // host path.
            return names.Select(name => new UriBuilder(bindingType.ToScheme(), name, port).Uri.ToString());
        }
    }
}
