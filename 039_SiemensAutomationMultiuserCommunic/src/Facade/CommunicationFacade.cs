using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using Ninject;
using Siemens.Automation.CommonServices.ProjectDelta;
using Siemens.Automation.Multiuser.Communication.Common;
using Siemens.Automation.Multiuser.Communication.Common.Binding;
using Siemens.Automation.Multiuser.Communication.Common.Compression;
using Siemens.Automation.Multiuser.Communication.Common.Security;
using Siemens.Automation.Multiuser.Communication.Facade.Project;
using Siemens.Automation.Multiuser.Communication.Facade.Server;
using Siemens.Automation.Portal.Server.ServiceContract;

namespace Siemens.Automation.Multiuser.Communication.Facade
{
    /// <summary>
    /// Talks WCF to repository servers (IProjectRepositoryContract, IPortalSecurityContract) and to
    /// their project servers (IProjectContractV14/V15/V30, IProjectSecurityContract), with the
    /// binding the server URL's scheme calls for. A project server is started through the
    /// repository's StartProjectService, which returns its port and agrees the highest project
    /// contract version both sides support. Connections are kept until Dispose.
    /// </summary>
    public sealed partial class CommunicationFacade : ICommunicationFacade, IDisposable
    {
        private readonly Func<Uri, X509Certificate, X509Chain, bool> m_CertificateValidation;
        private readonly Func<Uri, NetworkCredential> m_CredentialProvider;
        private readonly ProjectContractConfiguration m_ContractConfiguration;
        private readonly CompressionStrategy m_CompressionStrategy;
        private readonly Lazy<IProjectDeltaAccess> m_ProjectDeltaAccess;
        private readonly BindingFactory m_BindingFactory = new BindingFactory();
        private readonly RemoteCertificateValidationCallback m_CertificateCallback;

        private readonly object m_Lock = new object();
        private readonly Dictionary<Uri, RepositoryConnection> m_Repositories = new Dictionary<Uri, RepositoryConnection>();
        private readonly Dictionary<Tuple<Uri, string>, ProjectConnection> m_Projects = new Dictionary<Tuple<Uri, string>, ProjectConnection>();
        private readonly ConcurrentDictionary<Uri, NetworkCredential> m_AlternateCredentials = new ConcurrentDictionary<Uri, NetworkCredential>();
        private bool m_IsDisposed;

        /// <param name="certificateValidation">Asked about an https server's certificate that the
        /// machine does not trust: the server URL, the certificate and its chain; true accepts it.</param>
        /// <param name="credentialProvider">Asked for other credentials when a server refuses the
        /// caller's identity; null keeps the refusal.</param>
        /// <param name="projectContractVersions">The project contract versions (14, 15, 30) this
        /// client may use; all of them when null.</param>
        /// <param name="compressionStrategy">How chunks travel where the project server lets the
        /// client choose (contract V30): "Deflate" (when null) or "NoCompression".</param>
        public CommunicationFacade(
            Func<Uri, X509Certificate, X509Chain, bool> certificateValidation,
            Func<Uri, NetworkCredential> credentialProvider,
            int[] projectContractVersions = null,
            string compressionStrategy = null)
        {
            m_CertificateValidation = certificateValidation;
            m_CredentialProvider = credentialProvider;
            m_ContractConfiguration = projectContractVersions == null ? ProjectContractConfiguration.Default : new ProjectContractConfiguration(projectContractVersions);
            try
            {
                m_CompressionStrategy = CompressionStrategy.Get(compressionStrategy ?? CompressionStrategy.Deflate.Name);
            }
            catch (UnsupportedCompressionStrategyException e)
            {
                throw new ArgumentException(e.Message, nameof(compressionStrategy), e);
            }
            m_ProjectDeltaAccess = new Lazy<IProjectDeltaAccess>(() => new ProjectDeltaAccess(new StandardKernel(new ProjectDeltaModule())));

            if (m_CertificateValidation != null)
            {
                m_CertificateCallback = ValidateServerCertificate;
                ServicePointManager.ServerCertificateValidationCallback += m_CertificateCallback;
            }
        }

        #region Server

        public void Ping(ServerAddress addr)
        {
            OnRepository(addr, r => r.Repository.Invoke(c => c.Ping()));
        }

        /// <summary>
        /// The server answers no licence question of its own, so a client licence is always
        /// required once the server is reached.
        /// </summary>
        public bool IsLicenseRequired(ServerAddress addr)
        {
            Ping(addr);
            return true;
        }

        public ServerInfo GetServerInfo(ServerAddress addr)
        {
            var info = OnRepository(addr, r => r.Repository.Invoke(c => c.GetServerInfo()));
            return info == null ? null : new ServerInfo(info.Description, info.ShortDescription);
        }

        public string[] GetProjects(ServerAddress addr)
        {
            return OnRepository(addr, r => r.Repository.Invoke(c => c.GetProjects())) ?? new string[0];
        }

        public string[] GetProjectInfos(ServerAddress serverAddress)
        {
            var infos = OnRepository(serverAddress, r => r.Repository.Invoke(c => c.GetProjectInfos()));
            return infos == null ? new string[0] : infos.Select(x => x.JsonData).ToArray();
        }

        public string GetProjectInfo(ProjectAddress projectAddress)
        {
            return OnRepository(projectAddress.ServerAddress, r => r.Repository.Invoke(c => c.GetProjectInfo(projectAddress.Name)))?.JsonData;
        }

        public void UpdateProjectInfo(ProjectAddress projectAddress, string commentData)
        {
            OnRepository(projectAddress.ServerAddress, r => r.Repository.Invoke(c => c.UpdateProjectInfo(projectAddress.Name, commentData)));
        }

        public ProjectAddress CreateProject(ServerAddress serverAddress, string name)
        {
            ThrowIfInvalidProjectName(name);
            OnRepository(serverAddress, r => r.Repository.Invoke(c => c.CreateProject(name)));
            return new ProjectAddress(name, serverAddress);
        }

        public bool DeleteProject(ProjectAddress project)
        {
            var deleted = OnRepository(project.ServerAddress, r => r.Repository.Invoke(c => c.DeleteProject(project.Name)));
            DropProjectConnection(project, null);
            return deleted;
        }

        public void ConvertProject(string projectName, int targetVersion, ServerAddress addr)
        {
            OnRepository(addr, r => r.Repository.Invoke(c => c.ConvertProject(projectName, targetVersion)));
        }

        public IDictionary<string, string> GetAlerts(ServerAddress addr)
        {
            return OnRepository(addr, r => r.Repository.Invoke(c => c.GetAlerts())) ?? new Dictionary<string, string>();
        }

        public bool AcknowledgeAlert(string alert, ServerAddress addr)
        {
            return OnRepository(addr, r => r.Repository.Invoke(c => c.AcknowledgeAlert(alert)));
        }

        public string[] GetRoles(ServerAddress addr)
        {
            return OnRepository(addr, r => r.Security.Invoke(c => c.GetAllRoles())) ?? new string[0];
        }

        public string GetRoleForUser(string userName, ServerAddress addr)
        {
            return OnRepository(addr, r => r.Security.Invoke(c => c.GetRoleForUser(userName)));
        }

        public void AddUsersToRoles(string[] userNames, string roleName, ServerAddress addr)
        {
            OnRepository(addr, r => r.Security.Invoke(c => c.AddUsersToRoles(userNames, roleName)));
        }

        /// <summary>
        /// Takes every role from each user; a user without a role is skipped.
        /// </summary>
        public void RemoveUsers(string[] userNames, ServerAddress addr)
        {
            OnRepository(addr, r =>
            {
                foreach (var userName in userNames)
                {
                    RemoveFromAllRoles(userName, r.Security.Invoke(c => c.GetRoleForUser(userName)), (user, role) =>
                    {
                        r.Security.Invoke(c => c.RemoveUsersFromRoles(new[] { user }, role));
                        return r.Security.Invoke(c => c.GetRoleForUser(user));
                    });
                }
            });
        }

        public string[] GetUsersInRole(string roleName, ServerAddress addr)
        {
            return OnRepository(addr, r => r.Security.Invoke(c => c.GetUsersInRole(roleName))) ?? new string[0];
        }

        #endregion

        /// <summary>
        /// Removing a role may leave the user the role below it (project roles step down), so the
        /// role is removed again until none is left or it no longer changes.
        /// </summary>
        private static void RemoveFromAllRoles(string userName, string roleName, Func<string, string, string> removeAndGetNext)
        {
            while (!string.IsNullOrEmpty(roleName))
            {
                var next = removeAndGetNext(userName, roleName);
                if (string.Equals(next, roleName, StringComparison.Ordinal))
                {
                    return;
                }
                roleName = next;
            }
        }

        #region Connections

        private void OnRepository(ServerAddress server, Action<RepositoryConnection> call)
        {
            OnRepository(server, r =>
            {
                call(r);
                return true;
            });
        }

        private T OnRepository<T>(ServerAddress server, Func<RepositoryConnection, T> call)
        {
            return Run(server, () => call(GetRepository(server)));
        }

        private void OnProject(ProjectAddress project, Action<ProjectConnection> call)
        {
            OnProject(project, p =>
            {
                call(p);
                return true;
            });
        }

        /// <summary>
        /// A project server stops when it has been idle a while (or the repository stops it, e.g.
        /// after a change of the server's roles); a call that finds no endpoint starts it again
        /// through the repository and is repeated once.
        /// </summary>
        private T OnProject<T>(ProjectAddress project, Func<ProjectConnection, T> call)
        {
            return Run(project.ServerAddress, () =>
            {
                var connection = GetProjectConnection(project);
                try
                {
                    return call(connection);
                }
                catch (Exception e) when (IsConnectionRefused(e))
                {
                    DropProjectConnection(project, connection);
                    return call(GetProjectConnection(project));
                }
            });
        }

        /// <summary>
        /// No server listens at the address (WCF reports it as EndpointNotFoundException, Mono's
        /// net.tcp channel as the socket's own error).
        /// </summary>
        private static bool IsConnectionRefused(Exception e)
        {
            return e is EndpointNotFoundException
                   || e is System.Net.Sockets.SocketException
                   || (e is CommunicationException && !(e is FaultException) && e.InnerException is System.Net.Sockets.SocketException);
        }

        /// <summary>
        /// Runs a call and translates its failure. When the server refuses the caller's identity
        /// and the credential callback gives other credentials, the call is repeated once with
        /// them.
        /// </summary>
        private T Run<T>(ServerAddress server, Func<T> call)
        {
            ThrowIfDisposed();
            try
            {
                return call();
            }
            catch (System.Net.WebException e) when (e.Status == System.Net.WebExceptionStatus.TrustFailure)
            {
                // The certificate callback refused the server's certificate.
                throw new OperationCanceledException(e.Message, e);
            }
            catch (Exception e)
            {
                var translated = FaultTranslator.Translate(e);
                if (translated == null)
                {
                    throw;
                }
                if ((translated is AccessDeniedException || translated is SecurityNegotiationFailedException) && TryGetAlternateCredential(server))
                {
                    try
                    {
                        return call();
                    }
                    catch (Exception retryException)
                    {
                        var translatedRetry = FaultTranslator.Translate(retryException);
                        if (translatedRetry == null)
                        {
                            throw;
                        }
                        throw translatedRetry;
                    }
                }
                throw translated;
            }
        }

        private bool TryGetAlternateCredential(ServerAddress server)
        {
            if (m_CredentialProvider == null || server.Credential != null || m_AlternateCredentials.ContainsKey(server.Uri))
            {
                return false;
            }

            var credential = m_CredentialProvider(server.Uri);
            if (credential == null)
            {
                return false;
            }

            m_AlternateCredentials[server.Uri] = credential;
            DropConnections(server.Uri);
            return true;
        }

        private NetworkCredential GetCredential(ServerAddress server)
        {
            return server.Credential ?? (m_AlternateCredentials.TryGetValue(server.Uri, out var credential) ? credential : null);
        }

        private RepositoryConnection GetRepository(ServerAddress server)
        {
            lock (m_Lock)
            {
                if (!m_Repositories.TryGetValue(server.Uri, out var connection))
                {
                    connection = new RepositoryConnection(server.Uri, GetBinding(server.Uri), GetCredential(server));
                    m_Repositories.Add(server.Uri, connection);
                }
                return connection;
            }
        }

        /// <summary>
        /// Asks the repository to start the project's server with the highest contract version of
        /// this client; if the repository supports another set, the highest version both support
        /// is asked for instead.
        /// </summary>
        private ProjectConnection GetProjectConnection(ProjectAddress project)
        {
            var key = Tuple.Create(project.ServerAddress.Uri, project.Name);
            lock (m_Lock)
            {
                if (m_Projects.TryGetValue(key, out var existing))
                {
                    return existing;
                }
            }

            var repository = GetRepository(project.ServerAddress);
            int version = m_ContractConfiguration.SupportedVersions.Max();
            int port;
            try
            {
                port = repository.Repository.Invoke(c => c.StartProjectService(project.Name, version));
            }
            catch (FaultException<UnsupportedProjectContractVersionFault> fault)
            {
                var common = m_ContractConfiguration.GetHighestCommonVersion(fault.Detail?.SupportedVersions ?? new int[0]);
                if (common == null)
                {
                    throw;
                }
                version = common.Value;
                port = repository.Repository.Invoke(c => c.StartProjectService(project.Name, version));
            }

            var connection = new ProjectConnection(project.ServerAddress.Uri, project.Name, port, version, GetBinding(project.ServerAddress.Uri), GetCredential(project.ServerAddress));
            lock (m_Lock)
            {
                if (m_Projects.TryGetValue(key, out var other))
                {
                    connection.Dispose();
                    return other;
                }
                m_Projects.Add(key, connection);
                return connection;
            }
        }

        /// <summary>
        /// Forgets the project's connection (all of it when <paramref name="connection"/> is null,
        /// else only if it is still that one).
        /// </summary>
        private void DropProjectConnection(ProjectAddress project, ProjectConnection connection)
        {
            var key = Tuple.Create(project.ServerAddress.Uri, project.Name);
            lock (m_Lock)
            {
                if (m_Projects.TryGetValue(key, out var existing) && (connection == null || ReferenceEquals(existing, connection)))
                {
                    m_Projects.Remove(key);
                    existing.Dispose();
                }
            }
        }

        private void DropConnections(Uri serverUri)
        {
            lock (m_Lock)
            {
                if (m_Repositories.TryGetValue(serverUri, out var repository))
                {
                    m_Repositories.Remove(serverUri);
                    repository.Dispose();
                }
                foreach (var key in m_Projects.Keys.Where(x => x.Item1.Equals(serverUri)).ToList())
                {
                    m_Projects[key].Dispose();
                    m_Projects.Remove(key);
                }
            }
        }

        private System.ServiceModel.Channels.Binding GetBinding(Uri serverUri)
        {
            foreach (BindingType bindingType in new[] { BindingType.NetTcp, BindingType.Http, BindingType.Https })
            {
                if (string.Equals(bindingType.ToScheme(), serverUri.Scheme, StringComparison.OrdinalIgnoreCase))
                {
                    return m_BindingFactory.GetBindingFromType(bindingType);
                }
            }
            throw new BadRequestException($"The server address '{serverUri}' has a scheme no binding serves (net.tcp, http or https).");
        }

        private static void ThrowIfInvalidProjectName(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }
            if (!ProjectNameValidator.ValidateChars(name, out var error))
            {
                throw new ProjectNameHasInvalidChars(error);
            }
        }

        /// <summary>
        /// A certificate the machine trusts passes; any other certificate of an https server is put
        /// to the certificate callback with the server's URL.
        /// </summary>
        private bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            if (sslPolicyErrors == SslPolicyErrors.None)
            {
                return true;
            }

            var requestUri = (sender as HttpWebRequest)?.RequestUri ?? (sender as WebRequest)?.RequestUri;
            if (requestUri == null)
            {
                return false;
            }

            Uri serverUri;
            lock (m_Lock)
            {
                serverUri = m_Repositories.Keys.FirstOrDefault(x => string.Equals(x.Host, requestUri.Host, StringComparison.OrdinalIgnoreCase) && x.Port == requestUri.Port)
                            ?? m_Repositories.Keys.FirstOrDefault(x => string.Equals(x.Host, requestUri.Host, StringComparison.OrdinalIgnoreCase));
            }
            if (serverUri == null)
            {
                // Not a request of this facade.
                return false;
            }
            return m_CertificateValidation(serverUri, certificate, chain);
        }

        private void ThrowIfDisposed()
        {
            if (m_IsDisposed)
            {
                throw new ObjectDisposedException(nameof(CommunicationFacade));
            }
        }

        public void Dispose()
        {
            if (m_IsDisposed)
            {
                return;
            }
            m_IsDisposed = true;
            if (m_CertificateCallback != null)
            {
                ServicePointManager.ServerCertificateValidationCallback -= m_CertificateCallback;
            }
            lock (m_Lock)
            {
                foreach (var connection in m_Projects.Values)
                {
                    connection.Dispose();
                }
                m_Projects.Clear();
                foreach (var connection in m_Repositories.Values)
                {
                    connection.Dispose();
                }
                m_Repositories.Clear();
            }
        }

        #endregion
    }
}
