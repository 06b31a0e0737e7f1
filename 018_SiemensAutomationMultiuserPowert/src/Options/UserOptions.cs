/*
 * Verb container for the user object with the show, add and remove verbs. The parser sets the
 * property matching the verb given, and ObjectName supplies "user" to the help usage lines.
 */
using CommandLine;

namespace Siemens.Automation.Multiuser.Powertools.Options
{
    internal class UserOptions : ObjectOptionsBase
    {
        [VerbOption("show", HelpText = "Shows the user rights of the users on the server/project.")]
        public ShowUserOptions Show { get; set; }

        [VerbOption("add", HelpText = "Adds a new user with specfic user rights to the server/project.")]
        public AddUserOptions Add { get; set; }

        [VerbOption("remove", HelpText = "Removes a user from the server/project.")]
        public RemoveUserOptions Remove { get; set; }

        public override string ObjectName
        {
            get { return "user"; }
        }
    }
}
