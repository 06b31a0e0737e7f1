/*
 * Verb container for the project object. The parser matches the word after "project" (show,
 * remove, export, import, commissioning, unlock, rollback) against these VerbOption attributes. It
 * then sets the matching property with that verb's arguments, and ObjectName supplies "project" to
 * the shared help builder.
 */
using CommandLine;

namespace Siemens.Automation.Multiuser.Powertools.Options
{
    internal class ProjectOptions : ObjectOptionsBase
    {
        [VerbOption("show", HelpText = "Shows all projects that belong to a project server.")]
        public ShowProjectOptions Show { get; set; }

        [VerbOption("remove", HelpText = "Removes the project from a server.")]
        public RemoveProjectOptions Remove { get; set; }

        [VerbOption("export", HelpText = "Exports multiuser project to a local path as TIA project.")]
        public ExportProjectOptions Export { get; set; }

        /// <summary>
        /// The import and commissioning option types live in the Project sub-namespace, hence the
        /// qualified names.
        /// </summary>
        [VerbOption("import", HelpText = "Imports multiuser project from a local path.")] 
        public Project.ImportProjectOptions Import { get; set; }  

        [VerbOption("commissioning", HelpText = "Commissioning status ")]
        public Project.CommissioningOptions Commissioning { get; set; }
        
        [VerbOption("unlock", HelpText = "Unlock project")]
        public UnlockProjectOptions Unlock { get; set; }

        [VerbOption("rollback", HelpText = "Rolls the server project back to specified revision.")]
        public RollbackProjectOptions Rollback { get; set; }

        /// <summary>
        /// Printed in every usage line that GetUsage produces.
        /// </summary>
        public override string ObjectName
        {
            get { return "project"; }
        }
    }
}
