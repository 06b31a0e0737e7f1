/*
 * Checks how diagnostics report archives (.dr files) are read. Each test writes archives with the
 * ReportFiles helpers into a temp folder that this instance owns. xUnit builds a new instance per
 * test, so each test gets a fresh folder, and Dispose deletes it. Read opens a file and hands the
 * stream to DiagnosticsReportReader. Crash builds the report XML with a two-level exception chain
 * that the assertions walk. The tests cover three layouts (a root report, a report with a bundle
 * id, several reports), a round trip through the low-level CrashReportFileReader and
 * CrashReportFileWriter, and the archives that must be refused.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Siemens.Automation.Diagnostics.Report.Transform;
using Siemens.Automation.Diagnostics.Report.Transform.Model;
using Xunit;

namespace Siemens.Automation.Tests.ReportViewer
{
    public class ReportReaderTests : IDisposable
    {
        private static readonly DateTime s_Occurred = new DateTime(2024, 3, 1, 10, 20, 30, DateTimeKind.Utc);
        /// <summary>
        /// Format "N" gives 32 hex digits without dashes, so each instance gets a unique folder
        /// name and parallel runs do not share files.
        /// </summary>
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "ReportReaderTests-" + Guid.NewGuid().ToString("N"));

        public ReportReaderTests()
        {
            Directory.CreateDirectory(m_Folder);
        }

        public void Dispose()
        {
            Directory.Delete(m_Folder, true);
        }

        /// <summary>
        /// The stream is closed before the bundle is returned, so the bundle's reports must already
        /// be fully read; the tests use them long after this returns.
        /// </summary>
        private static IDiagnosticsReportBundle Read(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                return new DiagnosticsReportReader().ReadDiagnosticsReportFile(stream);
            }
        }

        private static string Crash(string reason, Guid id, Guid? bundleId, string version)
        {
            // Written as the kernel writes it: the inner exception's item comes first.
            return ReportFiles.ReportXml(reason, id, bundleId, s_Occurred, version,
                ReportFiles.ExceptionItem("InnerException", "System.IO.IOException", "disk gone", "ReadBlock", "Read"),
                ReportFiles.ExceptionItem("Exception", "System.InvalidOperationException", "load failed", "Load"));
        }

        [Fact]
        public void ReadsSingleReport_ReportWithBundleId_AndSeveralReports()
        {
            // One bundle id is shared by the bundled single report and both entries of the
            // multi-report file, so every bundle assertion expects the same value.
            Guid single = Guid.NewGuid(), withBundle = Guid.NewGuid(), bundle = Guid.NewGuid(), first = Guid.NewGuid(), second = Guid.NewGuid();
            string singlePath = Path.Combine(m_Folder, "single.dr"), bundlePath = Path.Combine(m_Folder, "bundle.dr"), multiPath = Path.Combine(m_Folder, "multi.dr");
            // ErrorReport.xml at the archive root is the single-report layout.
            ReportFiles.WriteSingleFile(singlePath, "ErrorReport.xml", Crash("Crash", single, null, "1.0.0.1"));
            ReportFiles.WriteSingleFile(bundlePath, "ErrorReport.xml", Crash("Hang", withBundle, bundle, "1.0.0.2"));
            ReportFiles.WriteMultiReport(multiPath, new[]
            {
                new KeyValuePair<Guid, string>(first, Crash("Crash", first, bundle, "2.0.0.1")),
                new KeyValuePair<Guid, string>(second, Crash("Portal", second, bundle, "2.0.0.2")),
            });

            // A single report keeps its own id; it is its own bundle.
            var report = Read(singlePath).Reports.Single();
            Assert.Equal(single, report.ReportId);
            Assert.Equal(single, report.ReportBundleId);
            Assert.Equal("Crash", report.Reason);
            // The reader hands the occurrence time back in local time, so the UTC value is
            // converted before comparing.
            Assert.Equal(s_Occurred.ToLocalTime(), report.OcurredDate);
            Assert.Equal("1.0.0.1", report.FileVersion);
            // Crash passes no build metadata, so these six values are the ones
            // ReportFiles.ReportXml writes itself; comparing them as one array shows every
            // mismatch in a single failure.
            Assert.Equal(new[] { "Nightly", "4711", "Release", "Main.CI", "Main.CI_20240301.1", "main" },
                new[] { report.BuildReason, report.Changeset, report.Configuration, report.BuildDefinition, report.BuildLabel, report.BranchName });
            Assert.Equal("System.InvalidOperationException", report.Exception.Type);
            Assert.Equal("load failed", report.Exception.Message);
            // The outer exception keeps only its own frame, although its item is written after the
            // inner one; the inner frames must not leak into it.
            Assert.Equal(new[] { "Load" }, report.Exception.CallStack.Select(f => f.MethodName));
            Assert.Equal("Demo.Worker", report.Exception.CallStack.First().Class);
            Assert.Equal("System.IO.IOException", report.Exception.InnerException.Type);
            Assert.Equal(new[] { "ReadBlock", "Read" }, report.Exception.InnerException.CallStack.Select(f => f.MethodName));
            // The chain has exactly two levels.
            Assert.Null(report.Exception.InnerException.InnerException);

            var bundled = Read(bundlePath);
            // With a bundle id in the XML, the bundle takes that id rather than the report id.
            Assert.Equal(bundle, bundled.BundleId);
            Assert.Equal(withBundle, bundled.Reports.Single().ReportId);
            Assert.Equal("1.0.0.2", bundled.Reports.Single().FileVersion);

            var several = Read(multiPath);
            Assert.Equal(bundle, several.BundleId);
            // Archive entry order is not asserted, so both sides are sorted before comparing.
            Assert.Equal(new[] { first, second }.OrderBy(g => g), several.Reports.Select(r => r.ReportId).OrderBy(g => g));
            var portal = several.Reports.Single(r => r.ReportId == second);
            Assert.Equal("Portal", portal.Reason);
            Assert.Equal("2.0.0.2", portal.FileVersion);
            // Assert.Same checks that each report points back to the very bundle object that holds
            // it.
            Assert.Same(several, portal.Bundle);
            Assert.Equal("disk gone", portal.Exception.InnerException.Message);
        }

        [Fact]
        public void WrittenReportsAreReadBack()
        {
            Guid first = Guid.NewGuid(), second = Guid.NewGuid();
            string path = Path.Combine(m_Folder, "written.dr");
            string firstXml = Crash("Crash", first, null, "3.0"), secondXml = Crash("BackgroundInformation", second, null, "3.1");
            ReportFiles.WriteMultiReport(path, new[]
            {
                new KeyValuePair<Guid, string>(first, firstXml),
                new KeyValuePair<Guid, string>(second, secondXml),
            });

            using (var stream = File.OpenRead(path))
            using (var reader = new CrashReportFileReader(stream))
            {
                // Two report folders make the reader classify the file as MultipleReports.
                Assert.Equal(ReportFileType.MultipleReports, reader.FileType);
                Assert.Equal(new[] { first, second }.OrderBy(g => g), reader.Entries.Select(e => e.ReportId).OrderBy(g => g));
                var entry = reader.Entries.Single(e => e.ReportId == second);
                // The entry whose report reason is BackgroundInformation carries this flag.
                Assert.True(entry.IsBackgroundInformation);
                using (var report = new StreamReader(reader.GetErrorReportStream(entry)))
                {
                    // The entry stream gives back exactly the XML text that was written.
                    Assert.Equal(secondXml, report.ReadToEnd());
                }

                // Background information is not a report of the bundle.
                Assert.Equal(new[] { first }, new DiagnosticsReportReader().ReadDiagnosticsReportFile(reader).Reports.Select(r => r.ReportId));
            }

            // One folder per report id: a second report under the same id is refused.
            using (var stream = new MemoryStream())
            using (var writer = new CrashReportFileWriter(stream))
            {
                writer.AddErrorReport(first, new MemoryStream(Encoding.UTF8.GetBytes(firstXml)));
                // The writer refuses the duplicate id with the reader's exception type.
                Assert.Throws<DiagnosticsReportReaderException>(() => writer.AddErrorReport(first, new MemoryStream(Encoding.UTF8.GetBytes(firstXml))));
            }
        }

        [Fact]
        public void FileThatIsNoReportArchiveFails()
        {
            string text = Path.Combine(m_Folder, "text.dr");
            // Plain text is no archive at all.
            File.WriteAllText(text, "this is not an archive");
            Assert.Throws<DiagnosticsReportReaderException>(() => Read(text));

            string noReport = Path.Combine(m_Folder, "noreport.dr");
            // A valid archive that holds no ErrorReport.xml is refused as well.
            ReportFiles.WriteSingleFile(noReport, "readme.txt", "no report here");
            Assert.Throws<DiagnosticsReportReaderException>(() => Read(noReport));

            // A report folder must carry the id of the report inside it.
            string mismatch = Path.Combine(m_Folder, "mismatch.dr");
            // The folder id and the id inside the XML come from two separate NewGuid calls, so
            // they never match.
            ReportFiles.WriteMultiReport(mismatch, new[] { new KeyValuePair<Guid, string>(Guid.NewGuid(), Crash("Crash", Guid.NewGuid(), null, "1.0")) });
            Assert.Throws<DiagnosticsReportReaderException>(() => Read(mismatch));
        }

        [Fact]
        public void ReportInPortalFolderIsASingleReport()
        {
            Guid id = Guid.NewGuid();
            string path = Path.Combine(m_Folder, "portal.dr");
            // A report under a Portal folder is still classified as SingleReport, not as one
            // report folder of a multi-report file.
            ReportFiles.WriteSingleFile(path, "Portal/ErrorReport.xml", Crash("Portal", id, null, "4.0"));

            using (var stream = File.OpenRead(path))
            using (var reader = new CrashReportFileReader(stream))
            {
                Assert.Equal(ReportFileType.SingleReport, reader.FileType);
                Assert.Equal(id, new DiagnosticsReportReader().ReadDiagnosticsReportFile(reader).Reports.Single().ReportId);
            }
        }
    }
}
