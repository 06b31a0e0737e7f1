/*
 * Holds the -p project name as given, and rejects a name that is null, empty or only white space
 * with MissingArgument. The name is not trimmed, and its characters are not checked here.
 */
using Siemens.Automation.Multiuser.Powertools.Exceptions;
using Siemens.Automation.Multiuser.Powertools.Resources;
using ArgumentException = Siemens.Automation.Multiuser.Powertools.Exceptions.ArgumentException;

namespace Siemens.Automation.Multiuser.Powertools.Commands.Arguments
{
    internal class ProjectArgument : IProjectArgument
    {
        public ProjectArgument(string projectName)
        {
            ProjectName = projectName;
        }

        public string ProjectName { get; }

        public void Validate()
        {
            if (string.IsNullOrWhiteSpace(ProjectName))
            {
                throw new ArgumentException("The project name is missing (-p). " + InformMessages.Help, ErrorCode.MissingArgument);
            }
        }
    }
}
