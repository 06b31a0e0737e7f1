using System;
using System.IO;
using Siemens.Automation.Project.Server.ServiceContract;

namespace Siemens.Automation.Tests.ProjectServer
{
    /// <summary>
    /// One project server process and a V30 client for the tests of one class.
    /// </summary>
    public sealed class ProjectServerFixture : IDisposable
    {
        private int m_Folders;

        public ProjectServerFixture()
        {
            Server = new ProjectServerProcess();
            Client = Server.OpenV30();
        }

        internal ProjectServerProcess Server { get; }

        public IProjectContractV30 Client { get; }

        /// <summary>
        /// A new workspace of the given computer name.
        /// </summary>
        public int CreateWorkspace(string computerName = "PC")
        {
            return Client.CreateWorkspace(new WorkspaceInitDataDo { ComputerName = computerName, LocalDirectoryPath = "/projects/" + computerName });
        }

        /// <summary>
        /// A new empty folder on the client side.
        /// </summary>
        public string NewFolder()
        {
            var folder = Path.Combine(Server.Root, "local" + ++m_Folders);
            Directory.CreateDirectory(folder);
            return folder;
        }

        public void Dispose()
        {
            ProjectServerProcess.CloseChannel(Client);
            Server.Dispose();
        }
    }
}
