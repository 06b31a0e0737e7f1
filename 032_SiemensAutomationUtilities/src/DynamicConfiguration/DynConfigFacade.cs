/*
 * Builds an IDynamicAccess by wrapping the file-system access that AppConfigFacade returns for
 * these parameters in a new Configuration.
 */
namespace Siemens.Automation.Utilities.DynamicConfiguration
{
    using Siemens.Automation.ComponentContracts;
    using Siemens.Automation.Utilities.ApplicationConfiguration;

    [PublicUse]
    public static class DynConfigFacade
    {
        public static IDynamicAccess GetDynamicAccess(FileSystemParams fileSystemParams)
        {
            return new Configuration(AppConfigFacade.GetFileSystemAccess(fileSystemParams));
        }
    }
}
