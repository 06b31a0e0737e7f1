using System;
using System.IO;
using Siemens.Automation.Diagnostics;

namespace Siemens.Automation.Tests.ReportProgram
{
    /// <summary>
    /// A temporary "crashed program" (a script that leaves a marker when it is started again), its
    /// .adr and the folders the report goes to.
    /// </summary>
    internal sealed class ReportSetup : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "report-program-" + Guid.NewGuid().ToString("N"));

        public string Program => Path.Combine(Root, "app", "crashy.sh");
        public string RestartMarker => Path.Combine(Root, "restarted");
        public string Adr => Program + ".adr";
        public string ReportsFolder => Path.Combine(Root, "reports");
        public string SentFolder => Path.Combine(Root, "sent");

        /// <param name="reportAttributes">more attributes of the Report element</param>
        /// <param name="collectPlugIns">the CollectPlugIn elements (default: process information)</param>
        public ReportSetup(string reportAttributes = "", string collectPlugIns = null)
        {
            Directory.CreateDirectory(Path.Combine(Root, "app"));
            File.WriteAllText(Program, "#!/bin/sh\ntouch '" + RestartMarker + "'\n");
            using (var chmod = System.Diagnostics.Process.Start("chmod", "+x \"" + Program + "\""))
            {
                chmod.WaitForExit();
            }
            collectPlugIns = collectPlugIns ?? "<CollectPlugIn Path=\"Siemens.Automation.Diagnostics.PlugIn.dll\" Type=\"Siemens.Automation.Diagnostics.PlugIn.ProcessInformation\" />";
            File.WriteAllText(Adr,
                "<Siemens.Automation.Diagnostics xmlns=\"http://www.siemens.com/Automation/2004/09/Diagnostics/ReportConfiguration\">" +
                "<Report Silent=\"false\" Keep=\"true\" " + reportAttributes + ">" +
                "<CollectPlugIns>" + collectPlugIns + "</CollectPlugIns>" +
                "<SendPlugIns><SendPlugIn Path=\"Siemens.Automation.Diagnostics.PlugIn.dll\" Type=\"Siemens.Automation.Diagnostics.PlugIn.ReportCopier\">" +
                "<Initialization><PathInfo CreateReportFolder=\"false\">" + SentFolder + "</PathInfo><ZipSettings ZipAttachments=\"true\" IncludeReport=\"true\" /></Initialization>" +
                "</SendPlugIn></SendPlugIns>" +
                "</Report></Siemens.Automation.Diagnostics>");
        }

        /// <summary>The default invocation for the crashed program: its executable, the reason, its .adr and the report folder.</summary>
        public string[] Arguments(params string[] more)
        {
            var args = new System.Collections.Generic.List<string> { "/pe:" + Program, "/r:crash", "/c:" + Adr, "/rfo:" + ReportsFolder };
            args.AddRange(more);
            return args.ToArray();
        }

        public void Dispose()
        {
            try
            {
                Directory.Delete(Root, true);
            }
            catch (IOException)
            {
            }
        }
    }

    /// <summary>
    /// A custom UI named in the .adr (CustomUiIndirectClass/Assembly). Mode picks how it behaves.
    /// </summary>
    public class RecordingCustomUI : ICustomUI
    {
        public static string Mode = "ok";
        public static int Runs;
        public static IReportControl Control;

        public bool Initialize(IReportControl control)
        {
            if (Mode == "broken")
            {
                throw new InvalidOperationException("custom UI cannot start");
            }
            Control = control;
            return true;
        }

        public void Run()
        {
            Runs++;
            if (Mode == "run-fails")
            {
                throw new InvalidOperationException("custom UI failed");
            }
            // A custom UI drives the report itself.
            Control.MergeConfiguration();
            Control.CollectData();
        }
    }
}
