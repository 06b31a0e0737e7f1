/*
 * Carries a project name. Empty is the default struct, whose ProjectName is null, because
 * DefaultValue does not assign anything.
 */
using System.ComponentModel;
using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.Diagnostics.Client.Diagnostics.Client.UndoStack
{
    [PublicUse]
    internal struct ProjectData
    {
        [DefaultValue("")]
        public string ProjectName { get; set; }

        public static ProjectData Empty => default;
    }
}
