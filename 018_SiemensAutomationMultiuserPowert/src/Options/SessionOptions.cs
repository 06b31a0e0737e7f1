/*
 * Verb container for the session object. The verbs show, remove, move, export and import each map
 * to an options class, and the parser sets the property for the verb given. ObjectName feeds
 * "session" into the usage text of GetUsage.
 */
using CommandLine;

namespace Siemens.Automation.Multiuser.Powertools.Options
{
    internal class SessionOptions : ObjectOptionsBase
    {
        [VerbOption("show", HelpText = "Shows all sessions that belong to a given server project.")]
        public ShowSessionOptions Show { get; set; }

        [VerbOption("remove", HelpText = "Removes the given session from the given server project.")]
        public RemoveSessionOptions Remove { get; set; }

        [VerbOption("move", HelpText = "Move the given session local path to the new local path.")]
        public MoveSessionOptions Move { get; set; }

        [VerbOption("export", HelpText = "Export the given session to local path.")]
        public ExportSessionsOptions Export { get; set; }

        /// <summary>
        /// ImportSessionsOptions sits in the Session sub-namespace, hence the qualified type name.
        /// </summary>
        [VerbOption("import", HelpText = "Import the sessions from the local path.")]
        public Session.ImportSessionsOptions Import { get; set; }

        public override string ObjectName
        {
            get { return "session"; }
        }
    }
}
