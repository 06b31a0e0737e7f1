using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Siemens.Automation.Multiuser.Server.Common.Security.WinAPI
{
    /// <summary>
    /// The rights an account has on a folder, from the folder's access rules.
    /// </summary>
    public interface IEffectiveRights : IDisposable
    {
        DirectoryInfo GetDirectoryInfo();

        /// <summary>
        /// Forgets rights read earlier, after the rules were changed.
        /// </summary>
        void EvictCache();

        bool TryGetByIdentity(WindowsIdentity identity, out FileSystemRights rights);

        bool TryGetBySid(SecurityIdentifier sid, out FileSystemRights rights);
    }
}
