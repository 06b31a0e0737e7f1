/*
 * Database storage whose root is the database folder reported by the injected ProjectFolders.
 */
namespace Siemens.Automation.Portal.Project.Server
{
    using Siemens.Automation.Multiuser.Server.DataAccess;

    internal class ProjectDbStorage : DbStorage
    {
        public ProjectDbStorage(ProjectFolders structureProvider)
            : base(structureProvider.GetDbFolder())
        {}
    }
}
