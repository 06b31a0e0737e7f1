/*
 * Hands the DbStorage base the database folder taken from the given AccessControlFolders, so
 * resolving DbStorage yields storage in that folder.
 */
using Siemens.Automation.Multiuser.AccessControl.Configuration;
using Siemens.Automation.Multiuser.Server.DataAccess;

namespace Siemens.Automation.Multiuser.AccessControl
{
    class AccessControlDbStorage : DbStorage
    {
        public AccessControlDbStorage(AccessControlFolders storageFolder)
            : base(storageFolder.GetDbFolder())
        {
        }
    }
}
