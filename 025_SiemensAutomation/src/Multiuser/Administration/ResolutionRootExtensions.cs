/*
 * Wraps kernel Get calls in named ConstructorArgument values, so callers can build model objects
 * that need both injected services and run-time data such as a project, an address or a revision.
 * Ninject matches these arguments to constructor parameters by the string name. If a constructor
 * parameter is renamed and the string here is not, resolution fails at run time, not at compile
 * time. Every constructor parameter not passed here must be filled by a binding.
 */
namespace Siemens.Automation.Multiuser.Administration
{
    using Ninject;
    using Ninject.Parameters;
    using Ninject.Syntax;

    using Siemens.Automation.Multiuser.Administration.History;
    using Siemens.Automation.Multiuser.Administration.Sessions;
    using Siemens.Automation.Multiuser.Administration.UserManagement;
    using Siemens.Automation.Multiuser.Communication;
    using Siemens.Automation.Portal.Server.Administration;
    using Siemens.Automation.Portal.Server.Administration.History;
    using Siemens.Automation.Portal.Server.Administration.History.Export;

    /// <summary>
    /// The objects of the administration model are made by the kernel (bindings in
    /// MultiuserAdministrationModule); the caller hands over only what the kernel cannot know.
    /// The argument names are those of the constructors.
    /// </summary>
    internal static class ResolutionRootExtensions
    {
        public static IProjectHistory CreateProjectHistory(this IResolutionRoot resolutionRoot, IProject project)
        {
            return resolutionRoot.Get<IProjectHistory>(new ConstructorArgument("project", project));
        }

        public static ISession CreateSession(this IResolutionRoot resolutionRoot, Project project, WorkspaceData workspaceData)
        {
            return resolutionRoot.Get<ISession>(
                new ConstructorArgument("project", project),
                new ConstructorArgument("workspaceData", workspaceData));
        }

        /// <summary>
        /// ProjectRole is asked for as a concrete class. MultiuserAdministrationModule binds no
        /// ProjectRole, so this relies on Ninject building concrete classes by itself; the result
        /// is returned as its AbstractRole base.
        /// </summary>
        public static AbstractRole CreateProjectRole(this IResolutionRoot resolutionRoot, IProject project, string name)
        {
            return resolutionRoot.Get<ProjectRole>(
                new ConstructorArgument("project", project),
                new ConstructorArgument("name", name));
        }

        /// <summary>
        /// The module binds IAlertManager to ProjectAlertManager, so this method only ever makes
        /// project alert managers, and the project argument goes to that constructor.
        /// </summary>
        public static IAlertManager CreateProjectAlertManager(this IResolutionRoot resolutionRoot, IProject project)
        {
            return resolutionRoot.Get<IAlertManager>(new ConstructorArgument("project", project));
        }

        /// <summary>
        /// The revision is handed over as an object under the name revision, so the constructor
        /// parameter of that name has to accept an int.
        /// </summary>
        public static IChangeSet CreateChangeSet(this IResolutionRoot resolutionRoot, ProjectAddress projectAddress, int revision)
        {
            return resolutionRoot.Get<IChangeSet>(
                new ConstructorArgument("projectAddress", projectAddress),
                new ConstructorArgument("revision", revision));
        }

        /// <summary>
        /// The entry receives its owning history as well as the raw data, so an entry made here
        /// belongs to the history passed in.
        /// </summary>
        public static IHistoryEntry CreateHistoryEntry(this IResolutionRoot resolutionRoot, IProjectHistory projectHistory, HistoryData historyData)
        {
            return resolutionRoot.Get<IHistoryEntry>(
                new ConstructorArgument("projectHistory", projectHistory),
                new ConstructorArgument("historyData", historyData));
        }

        public static IProjectHistoryExporter CreateProjectHistoryExporter(this IResolutionRoot resolutionRoot, ProjectAddress projectAddress)
        {
            return resolutionRoot.Get<IProjectHistoryExporter>(new ConstructorArgument("projectAddress", projectAddress));
        }
    }
}
