/*
 * Contract for converting access-control data found under a repository path into the
 * access-control database at databasePath.
 */
using log4net;
using Newtonsoft.Json;
using Siemens.Automation.Multiuser.Server.Common.Security;
using Siemens.Automation.Multiuser.Server.Common.Security.Json;
using System.Data.SQLite;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public interface IAclToDatabaseConverter
    {
        void UpgradeAccessControlDatabase(string repositoryPath, string databasePath);
    }
}
