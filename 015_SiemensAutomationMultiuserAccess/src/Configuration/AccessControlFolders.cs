using System;
using System.IO;
using Ninject;

namespace Siemens.Automation.Multiuser.AccessControl.Configuration
{
    /// <summary>
    /// The folders of the access-control server below the repository folder: the databases are
    /// in "db", beside the repository server's own (028 ServerFolders), and the folder is created
    /// when the object is initialized.
    /// </summary>
    public class AccessControlFolders : IInitializable
    {
        public const string DbFolderName = "db";
        private readonly string m_RepositoryPath;

        public AccessControlFolders(CommandLineOptions options)
        {
            if (options.Repository == null) throw new ArgumentNullException(nameof(options.Repository));

            m_RepositoryPath = options.Repository;
        }

        public void Initialize()
        {
            Directory.CreateDirectory(GetDbFolder());
        }

        public string GetRepositoryFolder()
        {
            return m_RepositoryPath;
        }

        public string GetDbFolder()
        {
            return Path.Combine(m_RepositoryPath, DbFolderName);
        }
    }
}
