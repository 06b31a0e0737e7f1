using System.Runtime.CompilerServices;

// The server program (023) builds its kernel from this assembly's internal types (ServerSettings,
// RepositoryModule, RepositoryHostBox, ServerFolders, ResourceLimits, BootstrapLogProvider).
[assembly: InternalsVisibleTo("Siemens.Automation.Portal.Server.Interactive")]
[assembly: InternalsVisibleTo("Siemens.Automation.Tests")]
