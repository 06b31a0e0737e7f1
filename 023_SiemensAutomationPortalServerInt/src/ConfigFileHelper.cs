/*
 * Prepares the directory that will hold a configuration file: creates it when it is absent, then
 * rebuilds its Windows access rules with a run of icacls commands. The account names granted
 * access are resolved once, when the class is first used, from well-known SIDs, so they match the
 * local system's account names rather than fixed strings. Each icacls call goes through
 * ExternalAction.Execute, and its result is ANDed into one flag, so a failing step does not stop
 * the later ones but does make the method return false.
 */
using System;
using System.IO;
using System.Security.Principal;
using log4net;
using Siemens.Automation.Multiuser.Server.Common;
using Siemens.Automation.Portal.Server.Interactive.Installation;

namespace Siemens.Automation.Portal.Server.Interactive
{
    internal static class ConfigFileHelper
    {
        /// <summary>
        /// Resolved in the static initializer, so a failed translation surfaces as a type
        /// initialization error the first time the class is used.
        /// </summary>
        private static readonly string s_AdminsGroupName = GetUserName(WellKnownSidType.BuiltinAdministratorsSid);
        private static readonly string s_UsersGroupName = GetUserName(WellKnownSidType.BuiltinUsersSid);
        private static readonly string s_SystemUserName = GetUserName(WellKnownSidType.LocalSystemSid);

        /// <summary>
        /// Make sure that config directory exists, with correct access rights
        /// </summary>
        public static bool PrepareDirectory(string configFileName, IFeedback feedback)
        {
            // Starts true and is ANDed with each step, so one failing command makes the whole
            // result false without skipping the remaining commands.
            var success = true;
            if (configFileName == null)
            {
                throw new ArgumentNullException("configFileName");
            }
            // Only the directory part of the path is used. A bare file name such as "app.config"
            // has an empty directory part, which GetFullPath rejects with an exception.
            string configDirName = Path.GetFullPath(Path.GetDirectoryName(configFileName));
            if (!Directory.Exists(configDirName))
            {
                feedback.Info(string.Format(Resources.Creating_configuration_directory_0, configDirName));
                Directory.CreateDirectory(configDirName);
            }

            using (feedback.BeginScope())
            {
                feedback.Info(Resources.Setting_up_permissions_for_configuration_directory);
                // The order of these commands matters. /reset /T first replaces the entries on the
                // whole tree with inherited ones, and /inheritance:r then strips inherited entries
                // from the top directory. That leaves only the grants below.
                success &= ExternalAction.Execute("icacls", "\"" + configDirName + "\" /reset /T", feedback, false, 600000);
                success &= ExternalAction.Execute("icacls", "\"" + configDirName + "\" /inheritance:r ", feedback, false, 600000);
                // (OI)(CI)F gives full control that is inherited by files and subfolders. /grant:r
                // replaces any earlier explicit grant for the same account rather than adding to
                // it.
                success &= ExternalAction.Execute("icacls", "\"" + configDirName + "\" /grant:r \"" + s_AdminsGroupName + "\":(OI)(CI)F /T", feedback, false, 600000);
                success &= ExternalAction.Execute("icacls", "\"" + configDirName + "\" /grant:r \"" + s_SystemUserName + "\":(OI)(CI)F /T", feedback, false, 600000);
                // Ordinary users and the service account get only read and execute (RX), so they
                // can read the configuration but not change it.
                success &= ExternalAction.Execute("icacls", "\"" + configDirName + "\" /grant:r \"" + s_UsersGroupName + "\":(OI)(CI)RX /T", feedback, false, 600000);
                success &= ExternalAction.Execute("icacls", "\"" + configDirName + "\" /grant:r \"" + ProductInfo.ServiceAccountName + "\":(OI)(CI)RX /T", feedback, false, 600000);
            }

            return success;
        }

        private static string GetUserName(WellKnownSidType sid)
        {
            // A null domain SID works only for SIDs that are not domain-relative.
            var securityIdentifier = new SecurityIdentifier(sid, null);
            // Translate looks the SID up in the account database and throws
            // IdentityNotMappedException when it cannot be mapped.
            return securityIdentifier.Translate(typeof(NTAccount)).Value;
        }
    }
}
