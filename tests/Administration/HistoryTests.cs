/*
 * Drives the administration UI's history view models against the shared in-process repository
 * server. Each test creates a fresh project, checks in numbered revisions through the
 * AdministrationServer helpers and opens the project's history in an AdministrationApp. It then
 * compares what the view models show with what the client library reads back from the server. The
 * view models load asynchronously, so every command is followed by WaitIdle or WaitUntil before
 * any assertion. Dialogs are answered by callbacks set on app.ViewManager before the command runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Siemens.Automation.Multiuser.Administration.UI.ViewModel;
using Siemens.Automation.Multiuser.Communication;
using Xunit;

namespace Siemens.Automation.Tests.Administration
{
    /// <summary>
    /// Part of the shared collection, so these tests run one after another with the other
    /// administration tests and reuse one server.
    /// </summary>
    [Collection(AdministrationCollection.Name)]
    public class HistoryTests
    {
        private readonly AdministrationServer m_Server;

        /// <summary>
        /// xUnit makes a new instance for each test, so each test starts with the settings files
        /// cleared, whatever an earlier test left.
        /// </summary>
        public HistoryTests(AdministrationServer server)
        {
            m_Server = server;
            AdministrationServer.ClearSettings();
        }

        /// <summary>
        /// Entries is set as soon as the project is opened while loading goes on in the background.
        /// The error check makes a failed load stop the test here rather than in a later assertion.
        /// </summary>
        private static HistoryViewModel OpenHistory(AdministrationApp app, AdministrationServer server, string projectName)
        {
            var history = ProjectTests.OpenProject(app, server.Address, projectName).HistoryViewModel;
            Assert.NotNull(history.Entries);
            AdministrationApp.WaitIdle(history);
            Assert.Empty(history.Errors);
            return history;
        }

        /// <summary>
        /// Entries is indexed by revision number (the tests read Entries[101] and Entries[12]), so
        /// the arguments are revision numbers, not list positions. Any previous selection is
        /// cleared first.
        /// </summary>
        private static void Select(HistoryViewModel history, params int[] revisions)
        {
            history.SelectedEntries.Clear();
            foreach (var revision in revisions)
            {
                history.SelectedEntries.Add(history.Entries[revision]);
            }
        }

        [Fact]
        public void TheHistoryIsLoadedAHundredEntriesAtATimeAndMoreOnRequest()
        {
            var address = m_Server.NewProject("Long");
            // 101 revisions are one more than a page of 100, so the first load leaves exactly
            // revision 1 for LoadMore.
            m_Server.CheckInMany(address, 101, i => new Dictionary<string, string> { { "a.txt", i.ToString() } });
            using (var app = new AdministrationApp())
            {
                var history = OpenHistory(app, m_Server, address.Name);
                // The first page holds the newest 100 revisions, 101 down to 2, newest first.
                Assert.Equal(Enumerable.Range(2, 100).Reverse(), history.Entries.Select(e => e.Revision));
                var latest = history.Entries[101];
                Assert.Equal("check-in 101", latest.Comment);
                Assert.Equal("alice", latest.UserName);
                Assert.Equal("PC-7", latest.ComputerName);
                Assert.Equal("V17", latest.Version);
                Assert.Equal(HistoryEntryStatus.Available, latest.Status);
                Assert.NotNull(latest.ChangeSet.Changes);
                // The change set loads separately from its entry. Changes is already non-null
                // before the load and holds the change once the entry is idle.
                AdministrationApp.WaitIdle(latest);
                // CheckInMany's default change is one created object named after the check-in
                // number, so revision 101 holds exactly "Object 101" as Create.
                var change = Assert.Single(latest.ChangeSet.Changes);
                Assert.Equal("Object 101", change.ObjectName);
                Assert.Equal("Create", change.Change);

                AdministrationApp.WaitIdle(history);
                Assert.True(history.LoadMoreEntriesCommand.CanExecute(null));
                history.LoadMoreEntriesCommand.Execute(null);
                AdministrationApp.WaitIdle(history);
                // After one more page all 101 revisions are listed, still newest first. With
                // nothing left to load, the command is disabled.
                Assert.Equal(Enumerable.Range(1, 101).Reverse(), history.Entries.Select(e => e.Revision));
                Assert.False(history.LoadMoreEntriesCommand.CanExecute(null));
            }
        }

        [Fact]
        public void NotesAreAddedAndRevisionsRetainedReleasedAndTheirDataDeleted()
        {
            var address = m_Server.NewProject("Notes");
            // Twelve revisions fit in one page, so every entry used below is loaded at once.
            m_Server.CheckInMany(address, 12, i => new Dictionary<string, string> { { "a.txt", i.ToString() } });
            using (var app = new AdministrationApp())
            {
                var history = OpenHistory(app, m_Server, address.Name);

                // A note: the dialog's text is added and the notes are read again.
                var entry = history.Entries[12];
                Assert.True(entry.IsNotesAvailable);
                // The callback answers the note dialog. OK must be disabled while the text is
                // empty; then the text is filled in and OK pressed.
                app.ViewManager.AddNote = dialog =>
                {
                    Assert.False(dialog.OkCommand.CanExecute(null));
                    dialog.Text = "reviewed";
                    dialog.OkCommand.Execute(null);
                };
                entry.AddNoteCommand.Execute(null);
                // The note is written and read back asynchronously, so the test waits for an idle
                // entry holding one note, not for idle alone.
                AdministrationApp.WaitUntil(() => !entry.IsBusy && entry.Notes.Count == 1, "the note is shown");
                Assert.Equal("reviewed", entry.Notes[0].Text);
                // CreatedBy is the account the test process runs as, not the user name stored with
                // the check-in.
                Assert.Equal(Environment.UserName, entry.Notes[0].CreatedBy);

                // Retain, with a note; then release after confirmation.
                var retained = history.Entries[5];
                Assert.True(retained.IsRetainAvailable);
                // The note text entered in the retain dialog becomes the retained revision's only
                // note, as checked below.
                app.ViewManager.RetainRevision = dialog =>
                {
                    dialog.NoteText = "release candidate";
                    dialog.OkCommand.Execute(null);
                };
                // The history-level toggle acts on the selected entries; the release further down
                // uses the entry's own command instead.
                history.SelectedEntries.Add(retained);
                history.ToggleRetainRevisionCommand.Execute(null);
                AdministrationApp.WaitIdle(retained);
                Assert.Empty(retained.Errors);
                Assert.Equal(HistoryEntryStatus.Retained, retained.Status);
                // Checked on the server through the client library, not only in the view model.
                Assert.True(m_Server.Client.GetRevisionInfos(address).Single(r => r.Number == 5).IsRetained);
                Assert.Equal("release candidate", Assert.Single(retained.Notes).Text);

                // Toggling a retained revision releases it, and the server's info record drops the
                // retained flag.
                retained.ToggleRetainRevisionCommand.Execute(null);
                AdministrationApp.WaitIdle(retained);
                Assert.Equal(HistoryEntryStatus.Available, retained.Status);
                Assert.False(m_Server.Client.GetRevisionInfos(address).Single(r => r.Number == 5).IsRetained);

                // Delete the data of two revisions; the history is loaded again and shows them
                // without data.
                Select(history, 10, 11);
                Assert.True(history.DeleteRevisionData.CanExecute(null));
                history.DeleteRevisionData.Execute(null);
                // Deleting loads the whole history again, so the wait is for the reloaded list:
                // all 12 entries back, with revision 10 shown Unavailable.
                AdministrationApp.WaitUntil(() => !history.IsBusy && history.Entries.Count == 12 && history.Entries[10].Status == HistoryEntryStatus.Unavailable, "the revisions show no data");
                Assert.Empty(history.Errors);
                Assert.Equal(HistoryEntryStatus.Unavailable, history.Entries[11].Status);
                Assert.Equal(HistoryEntryStatus.Available, history.Entries[12].Status);
                // Revisions without data are missing from the server's revision infos, while the
                // history still lists them.
                Assert.DoesNotContain(m_Server.Client.GetRevisionInfos(address), r => r.Number == 10 || r.Number == 11);
            }
        }

        [Fact]
        public void ARevisionIsExportedAsASingleUserProjectAndTheHistoryToXml()
        {
            var address = m_Server.NewProject("Export");
            // The session file is named after the project with the .amc17 extension; the export
            // must give it the .ap17 extension instead.
            var sessionFile = address.Name + ".amc17";
            // Each revision stores "session n" in the session file and n in a.txt, so the exported
            // files show which revision was written.
            m_Server.CheckInMany(address, 3, i => new Dictionary<string, string> { { sessionFile, "session " + i }, { "a.txt", i.ToString() } });
            var target = TestPlaces.NewFolder("admin-export-");
            try
            {
                using (var app = new AdministrationApp())
                {
                    var history = OpenHistory(app, m_Server, address.Name);
                    Select(history, 2);
                    // The folder browser's answer. The export goes into a subfolder named after
                    // the project inside it.
                    app.ViewManager.FolderBrowserResult = target;
                    Assert.True(history.ExportRevisionCommand.CanExecute(null));
                    history.ExportRevisionCommand.Execute(null);
                    AdministrationApp.WaitIdle(history);
                    Assert.Empty(history.Errors);
                    var exported = Path.Combine(target, address.Name);
                    // Revision 2's session file appears under the .ap17 name, and no file keeps
                    // the .amc17 name.
                    Assert.Equal("session 2", File.ReadAllText(Path.Combine(exported, address.Name + ".ap17")));
                    Assert.False(File.Exists(Path.Combine(exported, sessionFile)));
                    Assert.Equal("2", File.ReadAllText(Path.Combine(exported, "a.txt")));

                    // The folder is not empty now: nothing is written unless the user agrees.
                    File.WriteAllText(Path.Combine(exported, "a.txt"), "changed");
                    app.ViewManager.ConfirmMessageBoxes = false;
                    history.ExportRevisionCommand.Execute(null);
                    AdministrationApp.WaitIdle(history);
                    Assert.Equal("changed", File.ReadAllText(Path.Combine(exported, "a.txt")));

                    // The whole history to XML (nothing selected).
                    history.SelectedEntries.Clear();
                    // The history subfolder does not exist yet, so a successful export has to
                    // create the target file's folder.
                    var xmlFile = Path.Combine(target, "history", "Export.xml");
                    app.ViewManager.SaveFileResult = xmlFile;
                    history.ExportHistoryCommand.Execute(null);
                    AdministrationApp.WaitIdle(history);
                    Assert.Empty(history.Errors);
                    var root = XDocument.Load(xmlFile).Root;
                    Assert.Equal("ProjectHistory", root.Name.LocalName);
                    Assert.Equal(address.Name, (string)root.Attribute("projectName"));
                    Assert.Equal(m_Server.Uri, new Uri((string)root.Attribute("server")));
                    var revisions = root.Elements("Revision").ToList();
                    // Unlike Entries in the view, the XML lists revisions oldest first.
                    Assert.Equal(new[] { "1", "2", "3" }, revisions.Select(r => (string)r.Attribute("number")));
                    Assert.Equal("check-in 2", (string)revisions[1].Attribute("comment"));
                    Assert.Equal("alice", (string)revisions[1].Attribute("createdBy"));
                    // The first Change under a revision's ChangeSet carries the object name from
                    // CheckInMany's default change.
                    Assert.Equal("Object 2", (string)revisions[1].Element("ChangeSet").Element("Change").Attribute("name"));
                }
            }
            finally
            {
                TestPlaces.TryDelete(target);
            }
        }

        [Fact]
        public void TheProjectIsRolledBackToARevisionOfTheSameVersionOnly()
        {
            var address = m_Server.NewProject("Rollback");
            // Each revision writes a.txt with its number plus its own file b1.txt, b2.txt or
            // b3.txt. CheckInMany empties the folder before each check-in, so revision 3 contains
            // b3.txt but not b1.txt.
            m_Server.CheckInMany(address, 3, i => new Dictionary<string, string> { { "a.txt", i.ToString() }, { "b" + i + ".txt", "b" } });
            var folder = TestPlaces.NewFolder("admin-rollback-");
            try
            {
                using (var app = new AdministrationApp())
                {
                    var history = OpenHistory(app, m_Server, address.Name);
                    Select(history, 3);
                    // Rolling back to revision 3, the latest, is not offered; rolling back to
                    // revision 1 is.
                    Assert.False(history.RollbackCommand.CanExecute(null));
                    Select(history, 1);
                    Assert.True(history.RollbackCommand.CanExecute(null));
                    history.RollbackCommand.Execute(null);
                    // The rollback is stored as a new revision 4 on top of revisions 1 to 3; no
                    // revision is removed.
                    AdministrationApp.WaitUntil(() => !history.IsBusy && history.Entries.ContainsKey(4), "the new revision is listed");
                    Assert.Empty(history.Errors);
                    Assert.Equal("Rollback to Revision 1", history.Entries[4].Comment);
                    // A lock owner of -1 means no workspace holds the project lock after the
                    // rollback.
                    Assert.Equal(-1, m_Server.Client.GetProjectState(address).ProjectLockOwner);

                    // Revision 4 is downloaded into an empty folder. Its files match revision 1:
                    // a.txt reads "1", b1.txt exists and b3.txt does not.
                    m_Server.Client.DownloadRevision(new WorkspaceAddress(0, address), new DirectoryInfo(folder), 4, CancellationToken.None, null);
                    Assert.Equal("1", File.ReadAllText(Path.Combine(folder, "a.txt")));
                    Assert.True(File.Exists(Path.Combine(folder, "b1.txt")));
                    Assert.False(File.Exists(Path.Combine(folder, "b3.txt")));
                }

                // A revision saved by another project version than the latest is refused.
                var upgraded = m_Server.NewProject("Upgraded");
                // Revision 1 is saved as V16 and revision 2, the latest, as V17.
                m_Server.CheckInMany(upgraded, 1, i => new Dictionary<string, string> { { "a.txt", "old" } }, "V16");
                m_Server.CheckInMany(upgraded, 1, i => new Dictionary<string, string> { { "a.txt", "new" } }, "V17");
                using (var app = new AdministrationApp())
                {
                    var history = OpenHistory(app, m_Server, upgraded.Name);
                    Select(history, 1);
                    history.RollbackCommand.Execute(null);
                    AdministrationApp.WaitIdle(history);
                    Assert.Equal(ErrorType.RollbackToLowerVersion, Assert.Single(history.Errors).Type);
                    // The refused rollback makes no revision 3 (LastRevision stays 2) and leaves
                    // no workspace holding the lock.
                    Assert.Equal(2, m_Server.Client.GetProjectState(upgraded).LastRevision);
                    Assert.Equal(-1, m_Server.Client.GetProjectState(upgraded).ProjectLockOwner);
                }

                // An object deleted and made again after the revision rolled back to existed there:
                // the rollback changes it back instead of deleting it.
                var recreated = m_Server.NewProject("Recreated");
                var objectId = Guid.NewGuid();
                // One object id is created in check-in 1, deleted in 2 and created again in 3;
                // changes[i - 1] maps check-in number i to its change type.
                var changes = new[] { ChangeType.Create, ChangeType.Delete, ChangeType.Create };
                m_Server.CheckInMany(recreated, 3, i => new Dictionary<string, string> { { "a.txt", i.ToString() } }, change: i => new ChangeData(objectId, changes[i - 1], "Object", "Block"));
                using (var app = new AdministrationApp())
                {
                    var history = OpenHistory(app, m_Server, recreated.Name);
                    Select(history, 1);
                    history.RollbackCommand.Execute(null);
                    AdministrationApp.WaitUntil(() => !history.IsBusy && history.Entries.ContainsKey(4), "the new revision is listed");
                    Assert.Empty(history.Errors);
                    // The rollback's change set has a single entry for that object. It is an Edit,
                    // since the object exists both in revision 3 and in revision 1.
                    var undo = Assert.Single(m_Server.Client.GetFullChangeData(recreated, 4));
                    Assert.Equal(objectId, undo.ObjectId);
                    Assert.Equal(ChangeType.Edit, undo.ChangeType);
                }
            }
            finally
            {
                TestPlaces.TryDelete(folder);
            }
        }
    }
}
