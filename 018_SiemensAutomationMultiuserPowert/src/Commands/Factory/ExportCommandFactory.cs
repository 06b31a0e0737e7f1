/*
 * Chooses which of three export commands to build from the project name and the MetaData flag.
 */
using Siemens.Automation.Multiuser.Communication;
using Siemens.Automation.Multiuser.Powertools.Commands.Arguments;
using Siemens.Automation.Multiuser.Powertools.Options;
using Siemens.Automation.Multiuser.Powertools.Utilities;

namespace Siemens.Automation.Multiuser.Powertools.Commands.Factory
{
    internal static class ExportCommandFactory
    {
        internal static TemplateCommand Create(ExportProjectOptions commandOptions, ICommunicationFacade communicationFacade, ILogger logger)
        {
            IServerArgument serverArgument = new ServerArgument(commandOptions.ServerUri);
            // Built before any branch; the export-all command does not take it.
            IProjectArgument projectArgument = new ProjectArgument(commandOptions.ProjectName);

            // Precedence starts here. No project name and no MetaData means export all projects,
            // with Revision passed on.
            if (string.IsNullOrEmpty(commandOptions.ProjectName) && !commandOptions.MetaData)
            {
                return new ExportAllProjectCommand(communicationFacade, logger, serverArgument, commandOptions.Path, commandOptions.Revision, commandOptions.Force);
            }

            // MetaData wins even when the project name is empty. For example, ProjectName "" with
            // MetaData true builds ExportCompleteProjectCommand. This variant takes no Revision.
            if (commandOptions.MetaData)
            {
                return new ExportCompleteProjectCommand(communicationFacade, logger, serverArgument, projectArgument, commandOptions.Path, commandOptions.Force);
            }

            // Remaining case: a named project without MetaData is exported at the given Revision.
            return new ExportProjectCommand(communicationFacade, logger, serverArgument, projectArgument, commandOptions.Path, commandOptions.Revision, commandOptions.Force);
        }
    }
}
