/*
 * Gives process-wide access to one archiving service and one directory archiving helper. Each is
 * created once through BasicServiceLocator when the static fields are initialized, and the same
 * instance is then shared by all callers.
 */
using Siemens.Automation.ServiceLocator;

namespace Siemens.Automation.Archiving
{
    public static class ArchivingServiceFacade
    {
        public static IArchivingService ArchivingService
        {
            get { return s_ArchivingService; }
        }

        public static IDirectoryArchivingHelper DirectoryArchivingHelper
        {
            get { return s_DirectoryArchivingHelper; }
        }

        /// <summary>
        /// These initializers run during type initialization; if the locator throws, the failure
        /// surfaces as a TypeInitializationException when the class is first used.
        /// </summary>
        private static readonly IArchivingService s_ArchivingService = BasicServiceLocator.CreateInstance<IArchivingService>();
        private static readonly IDirectoryArchivingHelper s_DirectoryArchivingHelper = BasicServiceLocator.CreateInstance<IDirectoryArchivingHelper>();
    }
}
