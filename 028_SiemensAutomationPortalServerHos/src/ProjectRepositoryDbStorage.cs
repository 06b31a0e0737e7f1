/*
 * Supplies the database storage base class with the database folder taken from the server folder
 * configuration.
 */
using Siemens.Automation.Multiuser.Server.DataAccess;
using Siemens.Automation.Portal.Server.Host.Configuration;

namespace Siemens.Automation.Portal.Server.Host
{
    class ProjectRepositoryDbStorage : DbStorage
    {
        public ProjectRepositoryDbStorage(ServerFolders serverFolders) : base(serverFolders.GetDbFolder())
        {
        }
    }
}
