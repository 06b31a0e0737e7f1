/*
 * Checks that a project's databases can be exported as one compressed archive and imported into
 * another folder. The first test fills the workspace, history and custom data stores and exports
 * them under a unique name. It then deletes the zip the export leaves in the temporary folder and
 * unpacks the bytes into an empty folder. There the same file names must appear, and the written
 * workspace path and history ids must read back. The second test expects the export to fail when
 * the folder holds no database files.
 */
using System;
using System.IO;
using System.Linq;
using Ninject;
using Siemens.Automation.Multiuser.Server.DataAccess;
using Siemens.Automation.Portal.Project.Server.UploadDownload.Exceptions;
using Xunit;

namespace Siemens.Automation.Tests.DataAccess
{
    public class ExportImportTests
    {
        [Fact]
        public void AllDatabasesOfAProjectAreExportedAndImportedIntoAnEmptyFolder()
        {
            using (var source = new DatabaseFolder())
            using (var target = new DatabaseFolder())
            {
                var project = source.Project();
                WorkspaceRecordV15 workspace;
                project.Get<IWorkspaceDataAccess>().TryCreateWorkspace("pc", "/w", out workspace);
                var history = project.Get<IHistoryDataAccess>();
                var changed = Guid.NewGuid();
                history.PrepareQueueingChangeData(0);
                history.QueueChangeData(0, new[] { new ChangeDataRecord { ObjectId = changed, ChangeType = ChangeType.Create } });
                history.CreateHistory(1, 0, "first");
                project.Get<ICustomdataPageProvider>().Initialize();

                // A fresh name for each run keeps one run's temporary zip from clashing with
                // another's.
                var projectName = "ExportTest-" + Guid.NewGuid().ToString("N");
                byte[] archive;
                try
                {
                    archive = project.Get<IExportAllDatabase>().GetCompressedBytesOfAllDatabese(projectName);
                }
                finally
                {
                    // The delete sits in finally, so the zip under the temp path is removed even
                    // when the export throws.
                    File.Delete(Path.Combine(Path.GetTempPath(), projectName + ".zip"));
                }

                target.Project().Get<IDatabaseFileAccess>().PutDatabaseFiles(new MemoryStream(archive));

                // Sorting both listings makes the comparison independent of the order in which the
                // file system returns names.
                Assert.Equal(
                    Directory.GetFiles(source.Path).Select(Path.GetFileName).OrderBy(n => n),
                    Directory.GetFiles(target.Path).Select(Path.GetFileName).OrderBy(n => n));
                var imported = target.Project();
                // The workspace id handed out before the export finds the same record, with its
                // path, in the imported copy.
                Assert.Equal("/w", imported.Get<IWorkspaceDataAccess>().GetWorkspace(workspace.WorkspaceId).LocalPath);
                Assert.Equal(new[] { changed }, imported.Get<IHistoryDataAccess>().GetHistory(1).Guids);
            }
        }

        [Fact]
        public void ExportOfAProjectWithoutDatabasesFails()
        {
            using (var folder = new DatabaseFolder())
            {
                var export = folder.Project().Get<IExportAllDatabase>();
                Assert.Throws<DatabaseFileNotFoundException>(() => export.GetCompressedBytesOfAllDatabese("NoDatabases"));
            }
        }
    }
}
