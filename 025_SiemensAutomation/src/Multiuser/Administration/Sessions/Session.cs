/*
 * Presents one workspace of a project as an administrative session. Id, revision and lock
 * ownership are read from the WorkspaceData and project passed in. The user name comes from JSON
 * in the workspace's custom data. Computer name and local path are copied at construction and
 * change only when Move succeeds in asking the server to relocate the workspace.
 */
using System;
using Newtonsoft.Json;
using Siemens.Automation.Multiuser.Communication;

namespace Siemens.Automation.Multiuser.Administration.Sessions
{
    internal class Session : ISession
    {
        private readonly ICommunicationFacade m_CommunicationFacade;
        private readonly Project m_Project;
        private readonly WorkspaceData m_WorkspaceData;
        private readonly CustomWorkspaceData m_CustomWorkspaceData;

        public Session(ICommunicationFacade communicationFacade, Project project, WorkspaceData workspaceData)
        {
            if (communicationFacade == null)
            {
                throw new ArgumentNullException("communicationFacade");
            }
            if (project == null)
            {
                throw new ArgumentNullException("project");
            }
            if (workspaceData == null)
            {
                throw new ArgumentNullException("workspaceData");
            }

            m_CommunicationFacade = communicationFacade;
            m_Project = project;
            m_WorkspaceData = workspaceData;

            m_CustomWorkspaceData = DeserializeCustomWorkspaceData(m_WorkspaceData.CustomData);

            // Copied into settable properties so Move can update them without changing
            // m_WorkspaceData.
            ComputerName = m_WorkspaceData.InitData.ComputerName;
            Path = m_WorkspaceData.InitData.LocalDirectoryPath;
        }

        public IProject Project
        {
            get { return m_Project; }
        }

        public int Id
        {
            get { return m_WorkspaceData.Address.WorkspaceId; }
        }

        public int Revision
        {
            get { return m_WorkspaceData.Revision; }
        }

        public string UserName
        {
            // Null when the custom data was empty or did not deserialize.
            get { return m_CustomWorkspaceData != null ? m_CustomWorkspaceData.UserName : null; }
        }

        public string Path
        {
            get;
            private set;
        }

        public string ComputerName
        {
            get;
            private set;
        }

        public bool IsProjectLockOwner
        {
            // True only when this workspace's id equals the project's lock-owner session id, which
            // is read from the project on every access.
            get { return Id == m_Project.ProjectLockOwnerSessionId; }
        }

        public void Move(string computerName, string localPath)
        {
            if (computerName == null)
            {
                throw new ArgumentNullException("computerName");
            }
            if (localPath == null)
            {
                throw new ArgumentNullException("localPath");
            }
            // Both arguments are checked before anything is sent, so a null never reaches the
            // server.
            var data = new WorkspaceInitData(computerName, localPath);
            try
            {
                m_CommunicationFacade.MoveWorkspace(m_WorkspaceData.Address, data);
                // Set only after the move succeeds, so a failure leaves the old values.
                ComputerName = computerName;
                Path = localPath;
            }
            catch (CommunicationFaultException ex)
            {
                throw ExceptionConverter.ToAdministrationException(ex);
            }
        }

        private CustomWorkspaceData DeserializeCustomWorkspaceData(string customData)
        {
            if (string.IsNullOrEmpty(customData))
            {
                // Empty custom data means there is no user name; it is not an error.
                return null;
            }
            try
            {
                return JsonConvert.DeserializeObject<CustomWorkspaceData>(customData);
            }
            catch (JsonSerializationException)
            {
                // JSON that does not map to the class also gives null; other parser exceptions are
                // not caught.
                return null;
            }
        }

        /// <summary>
        /// Only the UserName value is read; Newtonsoft.Json matches it without regard to case and
        /// ignores other keys.
        /// </summary>
        private sealed class CustomWorkspaceData
        {
            public string UserName { get; set; }
        }
    }
}
