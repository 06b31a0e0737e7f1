/*
 * Turns each parsed command-line options type into a TemplateCommand, with one Create overload per
 * options type. Each overload wraps the raw server URI and project name into argument objects and
 * picks a command class, sometimes by whether a project name or a flag is set. For listing
 * commands it also asks the style factory for an output Style, built with a filter that matches
 * the data being printed. The facade and logger held here are passed into every command built, so
 * those commands share them. Nothing is checked at creation; the argument objects are validated
 * later, when TemplateCommand.Execute calls Validate.
 */
using Siemens.Automation.Multiuser.Communication;
using Siemens.Automation.Multiuser.Powertools.Commands;
using Siemens.Automation.Multiuser.Powertools.Commands.Arguments;
using Siemens.Automation.Multiuser.Powertools.Commands.Beautifier;
using Siemens.Automation.Multiuser.Powertools.Exceptions;
using Siemens.Automation.Multiuser.Powertools.Options;
using Siemens.Automation.Multiuser.Powertools.Options.Alert;
using Siemens.Automation.Multiuser.Powertools.Options.Project;
using Siemens.Automation.Multiuser.Powertools.Options.Session;
using Siemens.Automation.Multiuser.Powertools.Utilities;
using Siemens.Automation.Multiuser.Powertools.Utilities.Printing.Beautifier;
using Siemens.Automation.Multiuser.Powertools.Utilities.Printing.Style;
using Siemens.Automation.Multiuser.Powertools.Utilities.Settings;

namespace Siemens.Automation.Multiuser.Powertools.Commands.Factory
{
    internal class CommandFactory : ICommandFactory
    {
        /// <summary>
        /// Handed to every command and to RoleArgument; the factory makes no calls on it itself.
        /// </summary>
        private readonly ICommunicationFacade m_CommunicationFacade;
        private readonly ILogger              m_Logger;
        /// <summary>
        /// Only the three certificate commands receive these settings.
        /// </summary>
        private readonly IAppSettings         m_AppSettings;
        /// <summary>
        /// Builds the output Style for the listing commands from the requested view style, a filter
        /// and the pagination flag.
        /// </summary>
        private readonly IStyleFactory        m_StyleFactory;

        public CommandFactory(ICommunicationFacade communicationFacade, ILogger logger,IAppSettings appSettings, IStyleFactory styleFactory)
        {
            m_CommunicationFacade = communicationFacade;
            this.m_Logger = logger;
            m_AppSettings = appSettings;
            m_StyleFactory = styleFactory;
        }

        /// <summary>
        /// One style with ShowProjectFilter is created before the branch, so the revisions listing
        /// and the plain project listing format lastModified and created the same way.
        /// </summary>
        public TemplateCommand Create(ShowProjectOptions commandOptions)
        {
            IServerArgument  serverArgument  = new ServerArgument(commandOptions.ServerUri);
            var              style           = m_StyleFactory.CreateStyle(commandOptions.Style, new ShowProjectFilter(), commandOptions.IsPagination);

            // With the Revision flag set, the command lists the revisions of one named project.
            // Otherwise it lists the server's projects, and no project argument is built.
            if (commandOptions.Revision)
            {
                IProjectArgument projectArgument = new ProjectArgument(commandOptions.ProjectName);
                return new ShowProjectRevisionsCommand(m_CommunicationFacade, m_Logger, serverArgument, projectArgument, style);
            }

            return new ShowProjectCommand(m_CommunicationFacade, m_Logger, serverArgument, style);
        }

        public TemplateCommand Create(RemoveProjectOptions commandOptions)
        {
            IServerArgument  serverArgument  = new ServerArgument(commandOptions.ServerUri);
            IProjectArgument projectArgument = new ProjectArgument(commandOptions.ProjectName);

            return new RemoveProjectCommand(m_CommunicationFacade, m_Logger, serverArgument, projectArgument, commandOptions.Force);
        }

        /// <summary>
        /// Export has several variants chosen from the options, so the choice is delegated to
        /// ExportCommandFactory, which receives the shared facade and logger as explicit
        /// parameters.
        /// </summary>
        public TemplateCommand Create(ExportProjectOptions commandOptions)
        {
            return ExportCommandFactory.Create(commandOptions, m_CommunicationFacade, m_Logger);
        }

        /// <summary>
        /// Import takes only a server argument plus the path from the options; no project argument
        /// is built.
        /// </summary>
        public TemplateCommand Create(ImportProjectOptions commandOptions)
        {
            IServerArgument serverArgument = new ServerArgument(commandOptions.ServerUri);

            return new ImportProjectCommand(m_CommunicationFacade, m_Logger, serverArgument, commandOptions.Path);
        }

        public TemplateCommand Create(ImportSessionsOptions commandOptions)
        {
            IServerArgument  serverArgument  = new ServerArgument(commandOptions.ServerUri);
            IProjectArgument projectArgument = new ProjectArgument(commandOptions.ProjectName);

            return new ImportSessionCommand(m_CommunicationFacade, m_Logger, serverArgument, projectArgument, commandOptions.Path, commandOptions.Alias);
        }

        public TemplateCommand Create(ExportSessionsOptions commandOptions)
        {
            IServerArgument  serverArgument  = new ServerArgument(commandOptions.ServerUri);
            IProjectArgument projectArgument = new ProjectArgument(commandOptions.ProjectName);

            return new ExportSessionsCommand(m_CommunicationFacade, m_Logger, serverArgument, projectArgument, commandOptions.Path, commandOptions.SessionId);
        }

        public TemplateCommand Create(CommissioningOptions commandOptions)
        {
            IServerArgument  serverArgument  = new ServerArgument(commandOptions.ServerUri);
            IProjectArgument projectArgument = new ProjectArgument(commandOptions.ProjectName);

            return new CommissioningCommand(m_CommunicationFacade, m_Logger, serverArgument, projectArgument, commandOptions.Mode, commandOptions.CheckForDivergentData);
        }

        public TemplateCommand Create(ShowSessionOptions commandOptions)
        {
            IServerArgument  serverArgument  = new ServerArgument(commandOptions.ServerUri);
            IProjectArgument projectArgument = new ProjectArgument(commandOptions.ProjectName);
            // ShowSessionFilter shapes the flattened session rows that ShowSessionCommand passes
            // to Style.Print.
            var              style           = m_StyleFactory.CreateStyle(commandOptions.Style, new ShowSessionFilter(), commandOptions.IsPagination);

            return new ShowSessionCommand(m_CommunicationFacade, m_Logger, serverArgument, projectArgument, style);
        }

        public TemplateCommand Create(RemoveSessionOptions commandOptions)
        {
            IServerArgument  serverArgument  = new ServerArgument(commandOptions.ServerUri);
            IProjectArgument projectArgument = new ProjectArgument(commandOptions.ProjectName);

            return new RemoveSessionCommand(m_CommunicationFacade, m_Logger, serverArgument, projectArgument, commandOptions.SessionId, commandOptions.Force);
        }

        public TemplateCommand Create(MoveSessionOptions commandOptions)
        {
            IServerArgument  serverArgument  = new ServerArgument(commandOptions.ServerUri);
            IProjectArgument projectArgument = new ProjectArgument(commandOptions.ProjectName);

            return new MoveSessionCommand(m_CommunicationFacade, m_Logger, serverArgument, projectArgument, commandOptions.SessionId, commandOptions.Path, commandOptions.Machine, commandOptions.Force);
        }

        public TemplateCommand Create(AddUserOptions commandOptions)
        {
            IServerArgument serverArgument = new ServerArgument(commandOptions.ServerUri);

            // A null or empty ProjectName selects the server-level command, and any other value
            // selects the project-level one. RemoveUser below follows the same rule.
            if (string.IsNullOrEmpty(commandOptions.ProjectName))
            {
                // This RoleArgument overload receives no project argument, only the server
                // argument and the facade.
                IRoleArgument rolArgument = new RoleArgument(commandOptions.Role, serverArgument, m_CommunicationFacade);
                // Each AddUser command gets its own new ConsoleInteraction instance.
                return new AddUserForServerCommand(m_CommunicationFacade, m_Logger, new ConsoleInteraction(), serverArgument, rolArgument, commandOptions.User, commandOptions.Force);
            }

            IProjectArgument projectArgument = new ProjectArgument(commandOptions.ProjectName);
            // Here RoleArgument also receives the project argument, unlike the server-level
            // branch.
            IRoleArgument    roleArgument    = new RoleArgument(commandOptions.Role, serverArgument, projectArgument, m_CommunicationFacade);
            return new AddUserForProjectCommand(m_CommunicationFacade, m_Logger, new ConsoleInteraction(), serverArgument, projectArgument, roleArgument, commandOptions.User, commandOptions.Force);
        }

        public TemplateCommand Create(ShowUserOptions commandOptions)
        {
            IServerArgument serverArgument = new ServerArgument(commandOptions.ServerUri);
            // User listings use NullFilter, and the same style serves both the server and the
            // project variant.
            var             style          = m_StyleFactory.CreateStyle(commandOptions.Style, new NullFilter(), commandOptions.IsPagination);

            if (string.IsNullOrEmpty(commandOptions.ProjectName))
            {
                return new ShowUserForServerCommand(m_CommunicationFacade, m_Logger, serverArgument, style);
            }

            IProjectArgument projectArgument = new ProjectArgument(commandOptions.ProjectName);

            return new ShowUserForProjectCommand(m_CommunicationFacade, m_Logger, serverArgument, projectArgument, style);
        }

        public TemplateCommand Create(RemoveUserOptions commandOptions)
        {    
            IServerArgument serverArgument = new ServerArgument(commandOptions.ServerUri);

            if (string.IsNullOrEmpty(commandOptions.ProjectName))
            {
                return new RemoveUserForServerCommand(m_CommunicationFacade, m_Logger, serverArgument, commandOptions.User, commandOptions.Force);
            }
            
            IProjectArgument projectArgument = new ProjectArgument(commandOptions.ProjectName);
            return new RemoveUserForProjectCommand(m_CommunicationFacade, m_Logger, serverArgument, projectArgument, commandOptions.User, commandOptions.Force);
        }

        public TemplateCommand Create(ShowCheckinOptions commandOptions)
        {
            IServerArgument  serverArgument  = new ServerArgument(commandOptions.ServerUri);
            IProjectArgument projectArgument = new ProjectArgument(commandOptions.ProjectName);
            // SessionId from the options is passed alongside the style. ShowCheckinHistoryFilter
            // supplies the dateTime formatting and column headings.
            var              style           = m_StyleFactory.CreateStyle(commandOptions.Style, new ShowCheckinHistoryFilter(), commandOptions.IsPagination);

            return new ShowCheckinHistoryCommand(m_CommunicationFacade, m_Logger, serverArgument, projectArgument, style, commandOptions.SessionId);
        }

        public TemplateCommand Create(UnlockProjectOptions commandOptions)
        {
            IServerArgument  serverArgument  = new ServerArgument(commandOptions.ServerUri);
            IProjectArgument projectArgument = new ProjectArgument(commandOptions.ProjectName);

            return new UnlockProjectCommand(m_CommunicationFacade, m_Logger, serverArgument, projectArgument, commandOptions.Force);
        }

        public TemplateCommand Create(RollbackProjectOptions commandOptions)
        {
            IServerArgument  serverArgument  = new ServerArgument(commandOptions.ServerUri);
            IProjectArgument projectArgument = new ProjectArgument(commandOptions.ProjectName);

            // Revision and Force are passed to the rollback command exactly as given in the
            // options.
            return new RollbackProjectCommand(m_CommunicationFacade, m_Logger, serverArgument, projectArgument, commandOptions.Revision, commandOptions.Force); 
        }

        public TemplateCommand Create(ShowCertificateOptions commandOptions)
        {
            // No server argument is built here; the command receives the app settings instead.
            var style = m_StyleFactory.CreateStyle(commandOptions.Style, new NullFilter(), commandOptions.IsPagination);

            return new ShowCertificateCommand(m_CommunicationFacade, m_Logger, m_AppSettings, style);
        }

        public TemplateCommand Create(RemoveCertificateOptions commandOptions)
        {
            // Like the confirm command below, this one gets the raw ServerUri string from the
            // options rather than a ServerArgument.
            return new RemoveCertificateCommand(m_CommunicationFacade,m_Logger, m_AppSettings, commandOptions.ServerUri, commandOptions.Force);
        }

        public TemplateCommand Create(ConfirmCertificateOptions commandOptions)
        {
            return new ConfirmCertificateCommand(m_CommunicationFacade, m_Logger, m_AppSettings, commandOptions.ServerUri, commandOptions.Force);
        }

        public TemplateCommand Create(ShowAlertOptions commandOptions)
        {
            IServerArgument serverArgument = new ServerArgument(commandOptions.ServerUri);

            // The options' own style and pagination are not consulted. Alerts always print in
            // Cascade style, with NullFilter and pagination off.
            var style = m_StyleFactory.CreateStyle(ViewStyle.Cascade, new NullFilter(), false);

            return new ShowAlertsCommand(m_CommunicationFacade, m_Logger, serverArgument, style);
        }

        public TemplateCommand Create(RemoveAlertOptions commandOptions)
        {
            IServerArgument serverArgument = new ServerArgument(commandOptions.ServerUri);

            return new RemoveAlertCommand(m_CommunicationFacade, m_Logger, serverArgument, commandOptions.AlertName);
        }
    }
}
