/*
 * Exposes per-thread service singletons: each thread that reads FileService or UserFileService
 * lazily builds its own implementation, wired to the file-system accessors and base paths.
 */
using System.Threading;
using System.Xml.Schema;
using Siemens.Automation.ComponentContracts;
using Siemens.Automation.Utilities.ApplicationConfiguration;
using Siemens.Automation.FileIO.Private.Access;
using Siemens.Automation.FileIO.Private.Utilities;

namespace Siemens.Automation.FileIO
{
    [PublicUse]
    public static class FileServiceFacade
    {
        /// <summary>
        /// The factory runs once per thread, on that thread's first read of Value, so the
        /// all-users, current-user and temp paths and the installation access are captured at that
        /// moment and kept for as long as that thread uses the instance.
        /// </summary>
        private static readonly ThreadLocal<IFileService> s_FileServiceInstance = new ThreadLocal<IFileService>(
            () => new Siemens.Automation.FileIO.Private.FileServiceImpl(AppConfigFacade.GetFileSystemAccess(new FileSystemParams()),
                                          BasePath.GetAllUserPath(),
                                          BasePath.GetCurrentUserPath(),
                                          BasePath.GetTempPath(),
                                          new DirectoryAccess(),
                                          new FileDeviceAccess()));

        private static readonly ThreadLocal<IUserFileService> s_UserFileServiceInstance = new ThreadLocal<IUserFileService>(
            () => new Siemens.Automation.FileIO.Private.UserFileServiceImpl(new DirectoryAccess(), new FileDeviceAccess()));

        public static IFileService FileService
        {
            get { return s_FileServiceInstance.Value; }
        }

        public static IUserFileService UserFileService
        {
            get { return s_UserFileServiceInstance.Value; }
        }
    }
}
