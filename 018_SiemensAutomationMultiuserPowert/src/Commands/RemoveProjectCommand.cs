#define CODE_ANALYSIS
#region Namespace Definitions
using Siemens.Automation.Multiuser.Communication;
using Siemens.Automation.Multiuser.Powertools.Commands.Arguments;
using Siemens.Automation.Multiuser.Powertools.Exceptions;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Resources;
using Siemens.Automation.Multiuser.Powertools.Utilities;
using Siemens.Automation.Multiuser.Powertools.Resources;
#endregion

namespace Siemens.Automation.Multiuser.Powertools.Commands
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [DebuggerNonUserCode]
    internal class RemoveProjectCommand : TemplateCommand
    {
        #region Fields
        private readonly IProjectArgument m_ProjectArgument;
        private readonly bool m_IsForced;
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;
        #endregion Fields

        #region Constructors
        public RemoveProjectCommand(ICommunicationFacade communicationFacade, ILogger logger, IServerArgument serverArgument,
                                    IProjectArgument projectArgument, bool isForced)
            : base(communicationFacade, logger, serverArgument)
        {
            m_ProjectArgument = projectArgument;
            m_IsForced = isForced;
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal RemoveProjectCommand()
        {
        }
        #endregion

        #region Public Methods

        internal override void Validate()
        {
            ServerArgument.Validate();
        }

        #endregion

        #region Internal Methods
        internal override void Operate()
        {
            if (!m_IsForced)
            {
                Console.Out.WriteLine(PermanentlyDeleteConfirm + " " + InformMessages.PressYKeyToContinue);
                var answer = Console.ReadKey(true);
                if (answer.Key != ConsoleKey.Y)
                {
                    throw new OperationException(InformMessages.OperationCancelled, ErrorCode.NotConfirmed);
                }
            }
            bool deleted = DeleteProjectFromServer();
            Logger.Info(string.Format(deleted ? DeleteCompleted : ProjectNotDefined, m_ProjectArgument.ProjectName));
        }

        #endregion

        #region Private Methods

        private bool DeleteProjectFromServer()
        {
            var server = new ServerAddress(new Uri(ServerArgument.ServerUri), null);
            var project = new ProjectAddress(m_ProjectArgument.ProjectName, server);
            try
            {
                return CommunicationFacade.DeleteProject(project);
            }
            catch (ServerUnreachableException exception)
            {
                throw new ServerNotReachableException(exception);
            }
            catch (ServerFaultException exception)
            {
                throw new ServerProblemException(exception);
            }
            catch (ProjectInUseException exception)
            {
                throw new MultiuserServerException(string.Format(ProjectInUse, project.Name), exception,
                    ErrorCode.ProjectInUse);
            }
        }
        #endregion Private Methods

        #region Resources

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("Siemens.Automation.Multiuser.Powertools.Commands.RemoveProjectCommand",
                        typeof(RemoveProjectCommand).Assembly);
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string DeleteCompleted
        {
            get { return ResourceManager.GetString("DeleteCompleted", resourceCulture); }
        }

        internal static string PermanentlyDeleteConfirm
        {
            get { return ResourceManager.GetString("PermanentlyDeleteConfirm", resourceCulture); }
        }

        internal static string ProjectInUse
        {
            get { return ResourceManager.GetString("ProjectInUse", resourceCulture); }
        }

        internal static string ProjectInUseConfirmation
        {
            get { return ResourceManager.GetString("ProjectInUseConfirmation", resourceCulture); }
        }

        internal static string ProjectNotDefined
        {
            get { return ResourceManager.GetString("ProjectNotDefined", resourceCulture); }
        }

        #endregion
    }
}
