using System;
using System.IO;
using System.Linq;
using Siemens.Automation.Diagnostics;
using Xunit;

namespace Siemens.Automation.Tests.Diagnostics
{
    /// <summary>
    /// ReportRendering.CreateHtmlFiles (011) as the report session calls it: one page per plug-in
    /// when the .adr includes HTML, all in one file for the /o: output.
    /// </summary>
    public sealed class RenderingTests : IDisposable
    {
        private readonly ReportWorkspace m_Work = new ReportWorkspace();

        public void Dispose()
        {
            m_Work.Dispose();
        }

        [Fact]
        public void TheReportIsRenderedToSeveralPagesAndToOneFile()
        {
            string adr = m_Work.WriteAdr("app.adr", "IncludeHtml=\"true\"><CollectPlugIns>"
                + ReportWorkspace.PlugIn("CollectPlugIn", "ProcessInformation", "<ProcessInformationSettings Categories=\"BasicInformation\" />")
                + ReportWorkspace.PlugIn("CollectPlugIn", "StackTrace") + "</CollectPlugIns>");
            string output = Path.Combine(m_Work.Root, "Output");
            Directory.CreateDirectory(output);
            string allInOne = Path.Combine(output, "report.html");
            ReportHost host = m_Work.CreateHost();
            Assert.True(host.Initialize(new[] { "/pe:" + m_Work.ProgramFile, "/r:Crash", "/c:" + adr, "/o:" + allInOne }));

            Assert.True(host.CollectData());

            // Several pages: the main page and one page per plug-in, linked from the main page; they
            // go with the report as attachments (the all-in-one rendering below reuses the Html folder).
            string pages = Path.Combine(host.ReportFolder, "Attachment");
            Assert.Contains("PlugIn0.html", File.ReadAllText(Path.Combine(pages, "ErrorReport.html")));
            Assert.Contains("Process information", File.ReadAllText(Path.Combine(pages, "PlugIn0.html")));
            Assert.Contains(Environment.MachineName, File.ReadAllText(Path.Combine(pages, "PlugIn0.html")));
            Assert.Contains("No stack trace available", File.ReadAllText(Path.Combine(pages, "PlugIn1.html")));

            // One file: the report and every plug-in's data.
            Assert.Equal(new[] { allInOne }, Directory.GetFiles(output, "*.html"));
            string all = File.ReadAllText(allInOne);
            Assert.Contains(Environment.MachineName, all);
            Assert.Contains("No stack trace available", all);
        }

        [Fact]
        public void AReportFileNotMatchingTheReportSchemaIsNotRendered()
        {
            string report = Path.Combine(m_Work.Root, "ErrorReport.xml");
            File.WriteAllText(report, "<ErrorReport xmlns=\"" + ReportWorkspace.ReportNamespace + "\"><Report><Unknown /></Report></ErrorReport>");

            ArgumentException error = Assert.Throws<ArgumentException>(() => ReportRendering.CreateHtmlFiles(m_Work.Root, "../attachment/", report, "report.html", true));

            Assert.Contains("does not match the schema", error.Message);
            Assert.False(File.Exists(Path.Combine(m_Work.Root, "report.html")));
        }
    }
}
