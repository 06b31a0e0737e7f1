using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Resources;
using Siemens.Automation.Multiuser.Communication;
using Siemens.Automation.Multiuser.Powertools.Commands.Arguments;
using Siemens.Automation.Multiuser.Powertools.Exceptions;
using Siemens.Automation.Multiuser.Powertools.Resources;
using Siemens.Automation.Multiuser.Powertools.Utilities;
using ProjectState = Siemens.Automation.Multiuser.Communication.ProjectState;

namespace Siemens.Automation.Multiuser.Powertools.Commands
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), DebuggerNonUserCode]
    internal class UnlockProjectCommand : TemplateCommand
    {
        private readonly IProjectArgument m_ProjectArgument;
        private readonly bool m_IsForced;

        internal UnlockProjectCommand(ICommunicationFacade communicationFacade, ILogger logger,
                                      IServerArgument serverArgument, IProjectArgument projectArgument, bool isForced)
            : base(communicationFacade, logger, serverArgument)
        {
            m_ProjectArgument = projectArgument;
            m_IsForced = isForced;
        }

        internal override void Validate()
        {
            ServerArgument.Validate();
            m_ProjectArgument.Validate();
        }

        internal override void Operate()
        {
            var serverAddress = new ServerAddress(new Uri(ServerArgument.ServerUri), null);
            var projectAddress = new ProjectAddress(m_ProjectArgument.ProjectName, serverAddress);

            var projectState = GetProjectState(projectAddress);
            if (!IsProjectLockAvailable(projectState))
            {
                Logger.Info(String.Format(ProjectLockNotAvailable, m_ProjectArgument.ProjectName));
                return;
            }

            if (!m_IsForced)
            {
                Console.Out.WriteLine(String.Concat(ReleaseProjectLockConfirm, " ", InformMessages.PressYKeyToContinue));
                var key = Console.ReadKey(true);
                if (key.Key != ConsoleKey.Y)
                {
                    throw new OperationException(InformMessages.OperationCancelled);
                }
            }

            var workspace = new WorkspaceAddress(projectState.ProjectLockOwner, projectAddress);

            ReleaseProjectLock(workspace);

            Logger.Info(String.Format(ReleaseProjectLockCompleted, m_ProjectArgument.ProjectName));
        }

        private void ReleaseProjectLock(WorkspaceAddress workspace)
        {
            try
            {
                CommunicationFacade.ReleaseProjectLock(workspace);
            }
            catch (ServerUnreachableException e)
            {
                throw new ServerNotReachableException(e);
            }
            catch (ServerFaultException e)
            {
                throw new ServerProblemException(e);
            }
            catch (ProjectNotFoundException e)
            {
                var message = String.Format(InformMessages.ProjectNotDefined, workspace.Project.Name);
                throw new NotFoundItemException(message, e, ErrorCode.ProjectNotFound);
            }
            catch (WorkspaceNotFoundException e)
            {
                var message = String.Format(InformMessages.SessionNotDefined, workspace.WorkspaceId);
                throw new NotFoundItemException(message, e, ErrorCode.WorkspaceNotFound);
            }
            catch (ProjectLockRequiredException e)
            {
                var message = String.Format(ProjectLockNotAvailable, workspace.Project.Name);
                throw new NotFoundItemException(message, e, ErrorCode.ProjectLockRequired);
            }
            catch (AccessDeniedException e)
            {
                throw new ServerAccessDeniedException(e);
            }
            catch (SecurityNegotiationFailedException e)
            {
                throw new MultiuserServerException(InformMessages.SecurityNegotiationFailed, e, ErrorCode.SecurityNegotiationFailed);
            }
        }

        private static bool IsProjectLockAvailable(ProjectState projectState)
        {
            return projectState.ProjectLockOwner > -1;
        }

        private ProjectState GetProjectState(ProjectAddress projectAddress)
        {
            try
            {
                return CommunicationFacade.GetProjectState(projectAddress);
            }
            catch (ServerUnreachableException e)
            {
                throw new ServerNotReachableException(e);
            }
            catch (ServerFaultException e)
            {
                throw new ServerProblemException(e);
            }
            catch (ProjectNotFoundException e)
            {
                var message = String.Format(InformMessages.ProjectNotDefined, projectAddress.Name);
                throw new NotFoundItemException(message, e, ErrorCode.ProjectNotFound);
            }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal UnlockProjectCommand()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Siemens.Automation.Multiuser.Powertools.Commands.UnlockProjectCommand", typeof(UnlockProjectCommand).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string ProjectLockNotAvailable
        {
            get
            {
                return ResourceManager.GetString("ProjectLockNotAvailable", resourceCulture);
            }
        }
        
        internal static string ReleaseProjectLockCompleted
        {
            get
            {
                return ResourceManager.GetString("ReleaseProjectLockCompleted", resourceCulture);
            }
        }

        internal static string ReleaseProjectLockConfirm
        {
            get
            {
                return ResourceManager.GetString("ReleaseProjectLockConfirm", resourceCulture);
            }
        }
    }
}
