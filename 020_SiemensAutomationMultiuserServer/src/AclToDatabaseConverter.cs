/*
 * Fills the AccessControl.db database under a given folder with access-control entries parsed from
 * a repository, all inside one SQLite transaction that is committed only after parsing and
 * inserting succeed.
 */
using System.IO;
using System.Data.SQLite;

using Siemens.Automation.Multiuser.Server.Common.Security;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    internal class AclToDatabaseConverter : IAclToDatabaseConverter
    {
        private readonly IAccountManager m_AccountManager;

        public AclToDatabaseConverter(IAccountManager accountManager)
        {
            m_AccountManager = accountManager;
        }

        public void UpgradeAccessControlDatabase(string repositoryPath, string databasePath)
        {
            // The executor is disposed without Commit on any failure, so a failed parse leaves its
            // inserts uncommitted.
            using (var transactionalQueryExecutor = QueryExecutor.ForDatabaseFile(Path.Combine(databasePath, "AccessControl.db")).BeginTransaction())
            {
                var aclProvider = new ParseAclProvider(transactionalQueryExecutor);
                try
                {
                    aclProvider.ParseAndInsertAclInformation(repositoryPath, m_AccountManager);
                    transactionalQueryExecutor.Commit();
                }
                catch (ParseAclProviderException e)
                {
                    // Parser and SQLite failures are both reported as AutoUpgradeFailedException;
                    // any other exception type passes through unwrapped.
                    throw new AutoUpgradeFailedException(e);
                }
                catch (SQLiteException e)
                {
                    throw new AutoUpgradeFailedException(e);
                }
            }
        }
    }
}
