/*
 * Only validates the repository path: Install checks through ServerFolders that it is absolute, on
 * a fixed drive and of valid length, and turns four exception types into an error message and
 * false. There is nothing to undo, so Uninstall returns false and HasUninstall is false.
 */
using Siemens.Automation.Multiuser.Server.Common.Diagonstics;
using Siemens.Automation.Portal.Server.Host.Configuration;
using System;
using System.IO;
using System.Security;

namespace Siemens.Automation.Portal.Server.Interactive.Installation
{
    internal class ValidatePathAction : IInstallerAction
    {
        private readonly IFeedback m_Feedback;
        private readonly string m_Repository;

        public ValidatePathAction(IFeedback feedback, string repository)
        {
            m_Feedback = feedback;
            m_Repository = repository;
        }

        public bool HasUninstall => false;

        public bool Install()
        {
            try
            {
                // The absolute check runs first, because DirectoryInfo.FullName would otherwise
                // resolve a relative path against the current directory.
                ServerFolders.EnsureIsAbsolute(m_Repository);
                // DriveInfo takes the root of the full path; a network share path cannot be mapped
                // to a drive letter and raises ArgumentException, which is reported below.
                DriveInfo drive = new DriveInfo(new DirectoryInfo(m_Repository).FullName);

                ServerFolders.EnsureIsOnFixedDrive(m_Repository, drive);
                ServerFolders.EnsureHasValidLength(m_Repository);
                return true;
            }
            catch (NotSupportedException nex)
            {
                m_Feedback.Error(nex.Message);
                return false;
            }
            catch (ArgumentException aex)
            {
                m_Feedback.Error(aex.Message);
                return false;
            }
            catch (SecurityException sex)
            {
                m_Feedback.Error(sex.Message);
                return false;
            }
            catch (PathTooLongException px)
            {
                m_Feedback.Error(px.Message);
                return false;
            }
        }

        public bool Uninstall()
        {
            return false;
        }
    }
}
