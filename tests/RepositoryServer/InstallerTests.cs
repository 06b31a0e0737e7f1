/*
 * These tests drive the musrv server program in two ways. One runs it as a separate process
 * through Musrv.Run and checks the exit code and the console text. The other calls Installer and
 * UpgradeDatabaseAction directly, with a RecordingFeedback that gathers messages into its Infos
 * and Errors strings. Tests that install a real service wrap the work in RealConfigBackup and
 * uninstall in a finally block, so the machine's service registration and configuration file end
 * up as they began. The SQLite helpers at the end build small databases, each with a
 * DatabaseVersion table, so the upgrade test starts from known versions.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Siemens.Automation.Multiuser.Communication.Common.Binding;
using Siemens.Automation.Multiuser.Server.Common.Lifetime;
using Siemens.Automation.Multiuser.Server.DataAccess;
using Siemens.Automation.Portal.Server.Configuration;
using Siemens.Automation.Portal.Server.Host.Configuration;
using Siemens.Automation.Portal.Server.Interactive.Installation;
using Siemens.Automation.Portal.Server.Interactive.Options;
using Xunit;

namespace Siemens.Automation.Tests.RepositoryServer
{
    [Collection(RepositoryServerCollection.Name)]
    public class InstallerTests
    {
        [Fact]
        public void UninstallStopsAndUnregistersTheServiceAndReleasesTheRepository()
        {
            // A fresh folder and port for each run; the port goes to install through -p and is
            // later probed by WaitForPing and IsListening.
            var repository = TestPlaces.NewFolder("musrv-repo-");
            var port = TestPlaces.GetFreePort();
            // Musrv.Run uses the configuration file at its real place. The finally block below
            // uninstalls first, and only then does this backup put the previous file back.
            using (new RealConfigBackup())
            {
                try
                {
                    // Exit code 0 is install's success; its output is kept so a failed ping below
                    // can show what install printed.
                    Assert.Equal(0, Musrv.Run(out var output, "install", "-r", repository, "-p", port.ToString(), "-b", "nettcp", "-t", "fast", "-f"));
                    // WaitForPing first waits until the port accepts TCP connections, then calls
                    // Ping over net.tcp. If that doesn't happen within 60 seconds, the test fails
                    // with install's output as the message.
                    Assert.True(Musrv.WaitForPing(port, TimeSpan.FromSeconds(60)), output);

                    var exitCode = Musrv.Run(out output, "uninstall", "-f");

                    // Assert.True with the output as message, so a non-zero exit shows the console
                    // text rather than only the number.
                    Assert.True(exitCode == 0, output);
                    Assert.Contains("Service successfully stopped.", output);
                    Assert.Contains("Service successfully uninstalled.", output);
                    // The permissions of the repository are saved for a later installation.
                    Assert.Contains("icacls \"" + repository + "\" /save", output);
                    Assert.Contains("Uninstallation completed.", output);
                    // Once uninstalled, nothing accepts connections on the port any more.
                    Assert.False(Musrv.IsListening(port));
                    // Both status and start exit with 1 once the service is gone; only start's
                    // output is checked for the message.
                    Assert.Equal(1, Musrv.Run(out output, "status"));
                    Assert.Equal(1, Musrv.Run(out output, "start"));
                    Assert.Contains("Service is not installed.", output);
                    // Taking the repository lock and releasing it at once shows the uninstalled
                    // server no longer holds it; the third test shows install fails while the lock
                    // is held.
                    using (FolderLock.Acquire(repository))
                    {
                    }
                }
                finally
                {
                    // Runs again so a failed assertion doesn't leave the service registered. Its
                    // result is ignored because after a passing test the service is already gone.
                    Musrv.Run(out _, "uninstall", "-f");
                    TestPlaces.TryDelete(repository);
                }
            }
        }

        /// <summary>
        /// The repository database and each project's databases are upgraded; the folder of a
        /// deleted project ("~name-guid") is left alone, and a new folder has nothing to upgrade.
        /// </summary>
        [Fact]
        public void InstallUpgradesTheDatabasesOfAnExistingRepository()
        {
            var repository = TestPlaces.NewFolder("musrv-repo-");
            try
            {
                var feedback = new RecordingFeedback();
                // On an empty folder there are no database files, so Install returns true without
                // any "Upgrading" message; DoesNotContain on a string checks for a substring.
                Assert.True(new UpgradeDatabaseAction(feedback, new DatabaseUpgraderFactory(), repository).Install());
                Assert.DoesNotContain("Upgrading", feedback.Infos);

                var repositoryDb = Path.Combine(repository, "db", "projects.db");
                var projectDb = Path.Combine(repository, "proj", "Old", "db", "workspace.db");
                var deletedDb = Path.Combine(repository, "proj", "~Gone-" + Guid.NewGuid(), "db", "workspace.db");
                // Execute creates the folders and the file. The Version(6) suffix adds a
                // DatabaseVersion table holding 6, the version the upgrade starts from.
                Execute(repositoryDb, "CREATE TABLE Projects (ProjectName Text NOT NULL PRIMARY KEY UNIQUE, Json Text, State Integer DEFAULT 1); INSERT INTO Projects VALUES ('Old', '{}', 2);" + Version(6));
                Execute(projectDb, "CREATE TABLE Workspace (WorkspaceId Text, MachineName Text, LocalPath Text, CustomData Text, Revision Text, IsActive Boolean);" + Version(5));
                Execute(deletedDb, "CREATE TABLE Workspace (WorkspaceId Text, MachineName Text, LocalPath Text, CustomData Text, Revision Text, IsActive Boolean);" + Version(5));

                // The same feedback is reused, so Infos also holds the first run's messages; none
                // of them contain the texts checked below.
                Assert.True(new UpgradeDatabaseAction(feedback, new DatabaseUpgraderFactory(), repository).Install());

                Assert.Contains("Upgrading repository database", feedback.Infos);
                Assert.Contains("Upgrading database for project 'Old'", feedback.Infos);
                // The ~Gone folder is not even named in the messages, let alone upgraded.
                Assert.DoesNotContain("Gone", feedback.Infos);
                Assert.Contains("Database upgrade completed.", feedback.Infos);
                // Scalar returns a boxed Int64 for an INTEGER column, so the expected values are
                // long literals; a boxed Int64 never equals an int 10 under Assert.Equal on
                // objects. Repository goes from 6 to 10, project from 5 to 13.
                Assert.Equal(10L, Scalar(repositoryDb, "SELECT Version FROM DatabaseVersion"));
                Assert.Equal(13L, Scalar(projectDb, "SELECT Version FROM DatabaseVersion"));
                Assert.Equal(5L, Scalar(deletedDb, "SELECT Version FROM DatabaseVersion"));
            }
            finally
            {
                TestPlaces.TryDelete(repository);
            }
        }

        [Fact]
        public void InstallRefusesARelativePathAndARepositoryInUse()
        {
            var folder = TestPlaces.NewFolder("musrv-install-");
            // A configuration file in the temporary folder keeps the real one untouched, so no
            // RealConfigBackup is needed here.
            var configFile = new ConfigFile(Path.Combine(folder, "musrv.config"));
            try
            {
                var feedback = new RecordingFeedback();
                var options = new InstallExOptions { RepositoryPath = "relative/repo", ServerPortNumber = TestPlaces.GetFreePort(), Binding = BindingType.NetTcp, Force = true };

                // A relative repository path makes Install return 1 before anything is written.
                Assert.Equal(1, new Installer(feedback, configFile, new ResourceLimits()).Install(options));
                Assert.Contains("Repository path [relative/repo] is not an absolute path.", feedback.Errors);

                options.RepositoryPath = Path.Combine(folder, "repo");
                // While this lock is held, install of the same absolute path must fail to take it.
                using (FolderLock.Acquire(options.RepositoryPath))
                {
                    feedback = new RecordingFeedback();

                    Assert.Equal(1, new Installer(feedback, configFile, new ResourceLimits()).Install(options));
                    Assert.Contains("Failed to acquire the repository lock.", feedback.Errors);
                    Assert.Contains("Installation failed.", feedback.Errors);
                }

                // Neither failed install left a configuration file behind.
                Assert.False(File.Exists(configFile.FileName));
            }
            finally
            {
                TestPlaces.TryDelete(folder);
            }
        }

        /// <summary>
        /// For https the old certificate binding of the port is removed and the given thumbprint
        /// bound (through the stand-in for netsh); a thumbprint not in the store is used when the
        /// user agrees, which is the default.
        /// </summary>
        [Fact]
        public void ChangeCertificateOfAnHttpsServerRebindsThePort()
        {
            var folder = TestPlaces.NewFolder("musrv-certificate-");
            var configFile = new ConfigFile(Path.Combine(folder, "musrv.config"));
            try
            {
                // Only the configuration file is written; ChangeCertificate reads the binding and
                // port 8443 from it.
                configFile.Write(new ServerSettings { BindingType = BindingType.Https, ServerPortNumber = 8443, RepositoryPath = folder });
                var feedback = new RecordingFeedback();

                Assert.Equal(0, new Installer(feedback, configFile, new ResourceLimits()).ChangeCertificate("ab cd:12"));

                var infos = feedback.Infos;
                var delete = infos.IndexOf("netsh http delete sslcert ipport=0.0.0.0:8443", StringComparison.Ordinal);
                // The thumbprint "ab cd:12" appears as certhash "abcd12", so spaces and colons are
                // dropped before binding.
                var add = infos.IndexOf("netsh http add sslcert ipport=0.0.0.0:8443 certhash=\"abcd12\"", StringComparison.Ordinal);
                // Ordinal positions in Infos: the delete must be present and come before the add.
                Assert.True(delete >= 0 && add > delete, infos);
                Assert.Contains("Certificate with the specified thumbprint 'ab cd:12' can not be found.", infos);
                Assert.Contains("SSL certificates successfully added.", infos);
            }
            finally
            {
                TestPlaces.TryDelete(folder);
            }
        }

        [Fact]
        public void AWrongVerbOrOptionPrintsTheHelpAndExitsWithOne()
        {
            // An unknown verb exits with 1 and prints the general help, which lists the verbs,
            // ziplogs among them.
            Assert.Equal(1, Musrv.Run(out var output, "frobnicate"));
            Assert.Contains("musrv <command> <options>", output);
            Assert.Contains("ziplogs", output);

            // install given only a port fails to parse and prints install's own help, which lists
            // --repository.
            Assert.Equal(1, Musrv.Run(out output, "install", "-p", "8735"));
            Assert.Contains("musrv install <options>", output);
            Assert.Contains("--repository", output);

            // config with -t 7 fails to parse, so config's help is printed.
            Assert.Equal(1, Musrv.Run(out output, "config", "-t", "7"));
            Assert.Contains("musrv config <options>", output);
        }

        /// <summary>
        /// Builds SQL appended to a table definition. For example, Version(6) creates
        /// DatabaseVersion and inserts the single row 6, the value the upgrade reads and the tests
        /// later select.
        /// </summary>
        private static string Version(int version) => $"CREATE TABLE DatabaseVersion (Version INTEGER NOT NULL); INSERT INTO DatabaseVersion VALUES ({version});";

        /// <summary>
        /// Runs every statement of the script in one ExecuteNonQuery. SQLite creates a missing file
        /// but not missing folders, hence CreateDirectory first. Enlist=N keeps the connection out
        /// of any ambient System.Transactions transaction.
        /// </summary>
        private static void Execute(string file, string sql)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (var connection = new SQLiteConnection("Data Source=" + file + ";Enlist=N"))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Returns the first column of the first row, or null if there are no rows; the connection
        /// is closed before the caller sees the value.
        /// </summary>
        private static object Scalar(string file, string sql)
        {
            using (var connection = new SQLiteConnection("Data Source=" + file + ";Enlist=N"))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    return command.ExecuteScalar();
                }
            }
        }
    }
}
