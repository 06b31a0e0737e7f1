/*
 * WCF service that manages the project repository and portal user roles, with each operation
 * demanding a caller role such as Member, Contributor or Manager. Project state and metadata JSON
 * live behind IProjectDataAccess, project folders behind IProjectFolderManager, and running
 * project processes behind IProcessManager. Creation builds the folder first and then the record,
 * marking the folder deleted if the record cannot be stored. Deletion stops the process, moves the
 * state to Deleting, marks the folder, removes the record and purges folders in the background.
 * Domain exceptions are turned into typed FaultExceptions, and Initialize seeds the project
 * counters from the stored records.
 */
namespace Siemens.Automation.Portal.Server.Host
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Permissions;
    using System.ServiceModel;
    using System.Threading;
    using System.Threading.Tasks;
    using Newtonsoft.Json;
    using log4net;
    using Ninject;
    using Siemens.Automation.Multiuser.AccessControl.ServiceContract.Common.Security;
    using Siemens.Automation.Multiuser.Communication.Common;
    using Siemens.Automation.Multiuser.Communication.Common.Security;
    using Siemens.Automation.Multiuser.Server.Common;
    using Siemens.Automation.Multiuser.Server.Common.Alerts;
    using Siemens.Automation.Multiuser.Server.Common.Logging;
    using Siemens.Automation.Multiuser.Server.Common.Security;
    using Siemens.Automation.Multiuser.Server.Common.Security.Exceptions;
    using Siemens.Automation.Multiuser.Server.DataAccess;
    using Siemens.Automation.Portal.Server.Host.Configuration;
    using Siemens.Automation.Portal.Server.Host.Dtos;
    using Siemens.Automation.Portal.Server.Host.PerformanceMonitoring;
    using Siemens.Automation.Portal.Server.Host.ProcessManagement;
    using Siemens.Automation.Portal.Server.ServiceContract;

    /// <summary>
    /// A single instance serves all calls concurrently on several threads, so any state added to
    /// this class is shared between simultaneous requests.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true, ConcurrencyMode = ConcurrencyMode.Multiple)]
    internal class ProjectRepositoryService : IProjectRepositoryContract, IPortalSecurityContract, IInitializable
    {
        private readonly IProcessManager m_ProcessManager;
        private readonly IProjectFolderManager m_ProjectFolderManager;
        private readonly IProjectDataAccess m_ProjectDataAccess;
        /// <summary>
        /// Only reported back in MaxProjectsLimitReachedFault; the limit itself is decided by
        /// TryCreateProject.
        /// </summary>
        private readonly int m_NumberOfAllowedProject;
        private readonly IRoleProvider m_RoleProvider;
        private readonly IAlertService m_AlertService;
        private readonly ProjectContractConfiguration m_ContractConfiguration;

        /// <summary>
        /// Defaults to NullLog so logging calls work even if property injection has not set a
        /// logger.
        /// </summary>
        [Inject]
        public ILog Log { get; set; } = NullLog.Instance;

        /// <summary>
        /// Optional injection: without an IPerfmon binding the no-op instance stays in place.
        /// </summary>
        [Inject]
        [Optional]
        public IPerfmon Perfmon { get; set; } = NullPerfmon.Instance;

        public ProjectRepositoryService(
            IProcessManager processManager,
            IProjectDataAccess projectDataAccess,
            IProjectFolderManager projectFolderManager,
            ResourceLimits resourceLimits,
            IRoleProvider roleProvider,
            IAlertService alertService,
            ProjectContractConfiguration contractConfiguration)
        {
            m_ProjectDataAccess = projectDataAccess;
            m_ProcessManager = processManager;
            m_ProjectFolderManager = projectFolderManager;
            m_NumberOfAllowedProject = resourceLimits.MaxTotalProjects;
            m_RoleProvider = roleProvider;
            m_AlertService = alertService;
            m_ContractConfiguration = contractConfiguration;
        }

        #region IProjectRepositoryContract implementation

        /// <summary>
        /// A Demand with no role still requires an authenticated principal, so this checks both
        /// connectivity and authentication.
        /// </summary>
        [PrincipalPermission(SecurityAction.Demand)]
        public void Ping()
        {
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        public ServerInfoDo GetServerInfo()
        {
            return new ServerInfoDo
            {
                Description = ProductInfo.NameAndVersion,
                ShortDescription = "V" + ProductInfo.Version
            };
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        public string[] GetProjects()
        {
            // Only projects in Created or ReadyToBeUsed are listed, so projects that are being
            // deleted do not appear.
            return m_ProjectDataAccess.GetProjects(ProjectState.Created, ProjectState.ReadyToBeUsed);
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        public IList<ProjectDataDo> GetProjectInfos()
        {
            // Unlike GetProjects, no state filter is passed here.
            return m_ProjectDataAccess.GetProjectInfos().Select(p => p.ToDataObject()).ToList();
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        public ProjectDataDo GetProjectInfo(string projectName)
        {
            if (projectName == null)
            {
                throw new ArgumentNullException("projectName");
            }

            string error;
            if (!ProjectNameValidator.ValidateChars(projectName, out error))
            {
                throw new ArgumentException(error, "projectName");
            }

            // GetProjectRecord throws ProjectNotFoundFault when no record exists for the name.
            return GetProjectRecord(projectName).ToDataObject();
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Contributor")]
        public void CreateProject(string projectName)
        {
            if (projectName == null)
            {
                throw new ArgumentNullException("projectName");
            }

            string error;
            if (!ProjectNameValidator.ValidateChars(projectName, out error))
            {
                throw new ArgumentException(error, "projectName");
            }

            try
            {
                // The folder is created before the database record, so a name-length or
                // duplicate-folder failure leaves no record behind.
                m_ProjectFolderManager.CreateProjectDirectory(projectName);
            }
            catch (ProjectNameTooLongException exception)
            {
                throw new FaultException<ProjectNameTooLongFault>(new ProjectNameTooLongFault
                {
                    Name = exception.ProjectName,
                    MaximumNameLength = exception.MaximumProjectNameLength
                });
            }
            catch (ProjectAlreadyExistsException)
            {
                throw new FaultException<ProjectExistsFault>(new ProjectExistsFault
                {
                    Name = projectName
                });
            }

            try
            {
                // Disabled is true and Created is null, so the first UpdateProjectInfo call takes
                // the first-fill path and enables the project.
                var createDto = new JsonDataDto()
                {
                    Name = projectName,
                    Disabled = true,
                    EnableDivergentData = true
                };

                var jsonData = JsonConvert.SerializeObject(createDto);

                // A false result means the project limit was reached; the folder created above is
                // marked as deleted in that case.
                if (!m_ProjectDataAccess.TryCreateProject(projectName, jsonData))
                {
                    RemoveCreatedProjectDirectory(projectName);
                    throw new FaultException<MaxProjectsLimitReachedFault>(new MaxProjectsLimitReachedFault
                    {
                        Name = projectName,
                        MaxProjectNumber = m_NumberOfAllowedProject
                    });
                }
            }
            catch (DatabaseConstraintException)
            {
                // A constraint violation while inserting the record is reported as
                // ProjectExistsFault, after the folder created above is marked deleted.
                RemoveCreatedProjectDirectory(projectName);
                throw new FaultException<ProjectExistsFault>(new ProjectExistsFault
                {
                    Name = projectName
                });
            }
            // Reached only when both the folder and the record exist; every fault above skips the
            // increment.
            Perfmon.IncNrOfProjects();
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Manager")]
        public bool DeleteProject(string projectName)
        {
            if (projectName == null)
            {
                throw new ArgumentNullException("projectName");
            }

            string error;
            if (!ProjectNameValidator.ValidateChars(projectName, out error))
            {
                throw new ArgumentException(error, "projectName");
            }

            // The project process is stopped before the state change and before the folder is
            // marked.
            m_ProcessManager.StopProcessByName(projectName);

            // A missing project yields false instead of a fault; a state that cannot move to
            // Deleting throws InvalidTransitionRequestFault.
            if (!TrySetProjectAsDeleting(projectName))
            {
                return false;
            }

            // The record is removed only after the folder was successfully marked as deleted.
            m_ProjectDataAccess.DeleteProject(projectName);

            // The purge runs on a separate long-running task that the caller does not wait for, so
            // DeleteProject returns before folders are removed. Purge errors reach only the log.
            Task.Factory.StartNew(
                () =>
                    {
                        m_ProjectFolderManager.PurgeDeletedProjectFolders();
                    },
                    TaskCreationOptions.LongRunning)
                .ContinueWith(
                task =>
                {
                    // With OnlyOnFaulted the continuation runs for faulted tasks only.
                    if (task.Exception == null)
                    {
                        return;
                    }

                    // GetBaseException unwraps the AggregateException to the innermost exception
                    // for the log message.
                    var baseException = task.Exception.GetBaseException();
                    Log.ErrorFormat("Purge folders of deleted projects failed with message: {0}", baseException.Message);
                    Log.DebugFormat("Purge folders of deleted projects failed. Details: {0}", baseException);
                },
                TaskContinuationOptions.OnlyOnFaulted);

            // Decremented as soon as the record is gone, regardless of the outcome of the
            // background purge.
            Perfmon.DecNrOfProjects();

            return true;
        }


        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        public int StartProjectService(string projectName, int contractVersion)
        {
            if (projectName == null)
            {
                throw new ArgumentNullException("projectName");
            }

            string error;
            if (!ProjectNameValidator.ValidateChars(projectName, out error))
            {
                throw new ArgumentException(error, "projectName");
            }

            // The contract version is checked before any project lookup, so an unsupported client
            // is rejected even for unknown names.
            if (!m_ContractConfiguration.IsSupported(contractVersion))
            {
                Log.Debug($"Unsupported contract version {contractVersion} in {nameof(StartProjectService)} call");
                throw new FaultException<UnsupportedProjectContractVersionFault>(
                    new UnsupportedProjectContractVersionFault()
                    {
                        RequestedVersion = contractVersion,
                        SupportedVersions = m_ContractConfiguration.SupportedVersions.ToArray()
                    });
            }

            Log.Info($"Starting project service for client using contract version {contractVersion}");

            try
            {
                ProjectState state;

                if (!m_ProjectDataAccess.VerifyState(projectName, new[] { ProjectState.Created, ProjectState.ReadyToBeUsed }, out state))
                {
                    // VerifyState reports None for a name with no record.
                    if (state == ProjectState.None)
                    {
                        throw new FaultException<ProjectNotFoundFault>(new ProjectNotFoundFault { Name = projectName });
                    }

                    // The cast converts by numeric value, so ProjectState and State must keep
                    // matching values.
                    throw new FaultException<InvalidTransitionRequestFault>(new InvalidTransitionRequestFault { CurrentState = (State)state });
                }

                // A stored version of 0 means none has been recorded yet. The first client to
                // start the project fixes it: a start with version 3 stores 3, and a later start
                // with 4 leaves 3.
                if (GetProjectRecord(projectName).ProjectContractVersion == 0)
                {
                    m_ProjectDataAccess.UpdateProjectContractVersion(projectName, contractVersion);
                }

                return m_ProcessManager.StartProcessByName(projectName);
            }
            catch (MaxRunnigProjectsLimitReachedException maxRunningProjectsException)
            {
                // Hitting the running-project limit is logged at info level, not as an error,
                // before being turned into a fault.
                Log.Info(maxRunningProjectsException.Message);
                Log.Debug(maxRunningProjectsException);

                throw new FaultException<MaxRunningProjectsLimitReachedFault>(
                        new MaxRunningProjectsLimitReachedFault
                        {
                            MaxRunningProjectNumber = maxRunningProjectsException.MaxRunningProjectNumber,
                            Name = maxRunningProjectsException.Name
                        });
            }
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        public void UpdateProjectInfo(string projectName, string commentJson)
        {
            if (projectName == null)
            {
                throw new ArgumentNullException("projectName");
            }

            string error;
            if (!ProjectNameValidator.ValidateChars(projectName, out error))
            {
                throw new ArgumentException(error, "projectName");
            }

            if (commentJson == null)
            {
                throw new ArgumentNullException("commentJson");
            }

            ProjectState currentState;
            // The record is moved to ReadyToBeUsed before the metadata is written. A failure with
            // None means the project does not exist; any other state gives
            // InvalidTransitionRequestFault.
            if (!m_ProjectDataAccess.TryUpdateState(projectName, ProjectState.ReadyToBeUsed, out currentState))
            {
                if (currentState == ProjectState.None)
                {
                    throw new FaultException<ProjectNotFoundFault>(new ProjectNotFoundFault { Name = projectName });
                }

                throw new FaultException<InvalidTransitionRequestFault>(new InvalidTransitionRequestFault { CurrentState = (State)currentState });
            }

            // Send info to DataAccess
            var currentjsonData = GetCurrentJsonData(projectName);
            // commentJson is parsed only here, after the state update has already happened.
            var jsonData = UpdateJsonDataWithComment(currentjsonData, commentJson);

            m_ProjectDataAccess.UpdateProject(projectName, JsonConvert.SerializeObject(jsonData));
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Member")]
        public IDictionary<string, string> GetAlerts()
        {
            return m_AlertService.Get();
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "Manager")]
        public bool AcknowledgeAlert(string alert)
        {
            return m_AlertService.Remove(alert);
        }

        /// <summary>
        /// Always throws NotSupportedException, and carries no role demand.
        /// </summary>
        public void ConvertProject(string projectName, int targetVersion)
        {
            throw new NotSupportedException("Project Convert isn't available!");
        }

        #endregion

        #region IPortalSecurityContract implementation

        /// <summary>
        /// Required impersonation runs the operation under the caller's Windows identity, so the
        /// role provider acts with the caller's rights.
        /// </summary>
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        [PrincipalPermission(SecurityAction.Demand, Role = "Manager")]
        public string GetRoleForUser(string userName)
        {
            // An empty string is rejected with ArgumentNullException as well.
            if (string.IsNullOrEmpty(userName))
            {
                throw new ArgumentNullException("userName");
            }

            var role = m_RoleProvider.GetRolesForUser(userName);

            // Returns null unless the user has exactly one role; a user with two roles, or none,
            // gets null.
            if (role.Length != 1)
            {
                return null;
            }

            return role[0];
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        [PrincipalPermission(SecurityAction.Demand, Role = "Manager")]
        public void AddUsersToRoles(string[] userNames, string roleName)
        {
            // An empty array is rejected the same way as null.
            if (userNames == null || userNames.Length == 0)
            {
                throw new ArgumentNullException("userNames");
            }

            if (string.IsNullOrEmpty(roleName))
            {
                throw new ArgumentNullException("roleName");
            }

            // The log records the calling identity, the joined user list and the role.
            Log.InfoFormat("{0}: Adds {1} to role: {2}",
                           Thread.CurrentPrincipal.Identity.Name,
                           string.Join(",", userNames),
                           roleName);

            try
            {
                // The single role is wrapped in an array for the provider's multi-role API.
                m_RoleProvider.AddUsersToRoles(userNames, new[] { roleName });
            }
            catch (UserRoleException roleException)
            {
                throw new FaultException<PortalUserRoleFault>(
                    new PortalUserRoleFault
                    {
                        Message = roleException.Message
                    });
            }
            catch (UnknownUserException unknownUserException)
            {
                throw new FaultException<UnknownPortalUserFault>(
                    new UnknownPortalUserFault
                    {
                        Message = unknownUserException.Message
                    });
            }
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        [PrincipalPermission(SecurityAction.Demand, Role = "Manager")]
        public void RemoveUsersFromRoles(string[] userNames, string roleName)
        {
            if (userNames == null || userNames.Length == 0)
            {
                throw new ArgumentNullException("userNames");
            }

            if (string.IsNullOrEmpty(roleName))
            {
                throw new ArgumentNullException("roleName");
            }

            Log.InfoFormat("{0}: Removes user {1}",
                Thread.CurrentPrincipal.Identity.Name,
                string.Join(",", userNames));

            try
            {
                m_RoleProvider.RemoveUsersFromRoles(userNames, new[] { roleName });
            }
            catch (RemoveAccessRuleException)
            {
                // The fault carries no message, unlike the unknown-user case below.
                throw new FaultException<RemovePortalAccessRuleFault>(new RemovePortalAccessRuleFault());
            }
            catch (UnknownUserException unknownUserException)
            {
                throw new FaultException<UnknownPortalUserFault>(
                    new UnknownPortalUserFault
                    {
                        Message = unknownUserException.Message
                    });
            }
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        [PrincipalPermission(SecurityAction.Demand, Role = "Manager")]
        public string[] GetUsersInRole(string roleName)
        {
            if (string.IsNullOrEmpty(roleName))
            {
                throw new ArgumentNullException("roleName");
            }

            return m_RoleProvider.GetUsersInRole(roleName);
        }

        /// <summary>
        /// No role demand or impersonation is declared here, unlike the other security operations.
        /// </summary>
        public string[] GetAllRoles()
        {
            return m_RoleProvider.GetAllRoles();
        }

        #endregion

        /// <summary>
        /// Returns false only when the project does not exist. If the folder cannot be marked, the
        /// state is rolled back and the exception is rethrown.
        /// </summary>
        private bool TrySetProjectAsDeleting(string projectName)
        {
            ProjectState currentState;

            if (!m_ProjectDataAccess.TryUpdateState(projectName, ProjectState.Deleting, out currentState))
            {
                if (currentState == ProjectState.None)
                {
                    return false;
                }

                throw new FaultException<InvalidTransitionRequestFault>(
                    new InvalidTransitionRequestFault { CurrentState = (State)currentState });
            }

            try
            {
                m_ProjectFolderManager.MarkAsDeleted(projectName);
            }
            catch (ProjectFolderDeletingException)
            {
                // Restores the state reported by TryUpdateState, so a failed folder mark does not
                // leave the project stuck in Deleting.
                RollbackProjectState(projectName, currentState);
                throw;
            }
            return true;
        }

        private void RollbackProjectState(string projectName, ProjectState state)
        {
            ProjectState currentState;
            // The outcome of the rollback is ignored; it is a single attempt.
            m_ProjectDataAccess.TryUpdateState(projectName, state, out currentState);
        }

        /// <summary>
        /// Best effort: marks the folder made by CreateProject as deleted when no record was stored.
        /// </summary>
        private void RemoveCreatedProjectDirectory(string projectName)
        {
            try
            {
                m_ProjectFolderManager.MarkAsDeleted(projectName);
            }
            catch (ProjectFolderDeletingException exception)
            {
                // A failed mark is only logged, so the caller's fault, not this error, reaches the
                // client.
                Log.WarnFormat("Removing folder of project {0} failed with message: {1}", projectName, exception.Message);
            }
        }

        private JsonDataDto GetCurrentJsonData(string projectName)
        {
            var dto = JsonConvert.DeserializeObject<JsonDataDto>(GetProjectRecord(projectName).JsonData);
            // Records stored without this key are treated as having divergent data enabled.
            if (!dto.EnableDivergentData.HasValue)
            {
                dto.EnableDivergentData = true;
            }
            return dto;
        }

        private static JsonDataDto UpdateJsonDataWithComment(JsonDataDto currentjsonData, string commentJson)
        {
            // The principal's name, not the UserName in the comment, is recorded as the author of
            // the change.
            var commentDto = DeserializeCommentDto(commentJson);
            var userName = Thread.CurrentPrincipal.Identity.Name;
            // First fill, for a record that still has only the values from CreateProject. The
            // client's DateTime sets both Created and LastModified, the comment text is stored,
            // and the project is enabled with commissioning off.
            if (currentjsonData.Created == null)
            {
                currentjsonData.CreatedBy = userName;
                currentjsonData.Created = commentDto.DateTime;
                currentjsonData.LastModifiedBy = userName;
                currentjsonData.LastModified = commentDto.DateTime;
                currentjsonData.Comment = commentDto.Text;
                currentjsonData.Disabled = false;
                currentjsonData.ProjectVersion = commentDto.ProjectVersion;
                currentjsonData.EnableCommissioning = false;
                currentjsonData.EnableDivergentData = true;
                return currentjsonData;
            }
            // Later updates touch only the modification fields and the project version; the
            // Comment text set on first fill is not changed.
            currentjsonData.LastModifiedBy = userName;
            currentjsonData.LastModified = commentDto.DateTime;
            currentjsonData.ProjectVersion = commentDto.ProjectVersion;

            // A null flag in the comment keeps the stored value; for example, omitting
            // enableDivergentData keeps true.
            if (commentDto.EnableCommissioning != null)
            {
                currentjsonData.EnableCommissioning = (bool)commentDto.EnableCommissioning;
            }
            if (commentDto.EnableDivergentData != null)
            {
                currentjsonData.EnableDivergentData = commentDto.EnableDivergentData;
            }
            return currentjsonData;
        }

        private ProjectRecord GetProjectRecord(string projectName)
        {
            // Repeats the null check because internal callers such as GetCurrentJsonData reach
            // this method directly.
            if (projectName == null)
            {
                throw new ArgumentNullException("projectName");
            }

            ProjectRecord projectRecord;
            if (!m_ProjectDataAccess.TryGetProjectInfo(projectName, out projectRecord))
            {
                throw new FaultException<ProjectNotFoundFault>(new ProjectNotFoundFault() { Name = projectName });
            }

            return projectRecord;
        }

        private static CommentDto DeserializeCommentDto(string commentJson)
        {
            try
            {
                var commentDto = JsonConvert.DeserializeObject<CommentDto>(commentJson);
                // The JSON literal null deserializes to null and is reported like any other
                // unreadable comment.
                if (commentDto == null)
                {
                    throw new ArgumentException(string.Format("The specified comment '{0}' cannot be deserialized.", commentJson));
                }
                return commentDto;
            }
            catch (JsonSerializationException)
            {
                throw new ArgumentException(string.Format("The specified comment '{0}' cannot be deserialized.", commentJson));
            }
        }

        /// <summary>
        /// Counts projects in Created or ReadyToBeUsed, so records in Created, ReadyToBeUsed and
        /// Deleting give 2. The active counter starts at 0.
        /// </summary>
        public void Initialize()
        {
            var projectCount = m_ProjectDataAccess.GetProjectInfos()
                .Select(project => project.State)
                .Count(state => state == ProjectState.Created || state == ProjectState.ReadyToBeUsed);
            Perfmon.SetNrOfProjects(projectCount);
            Perfmon.SetNrOfActiveProjects(0);
        }
    }
}
