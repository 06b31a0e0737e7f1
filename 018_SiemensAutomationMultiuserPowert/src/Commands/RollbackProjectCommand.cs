/*
 * Rolls a project back to a given revision. Validate requires the server and project arguments and
 * a revision. Operate asks for the Y key unless forced, then builds a short-lived Ninject kernel
 * from the administration module with this command's communication facade bound into it. It
 * resolves an IServer for the server address and calls Rollback on the named project. Any
 * exception not already derived from BaseException goes to the translator. User-facing strings
 * come from this class's own embedded resources through a lazily created ResourceManager.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using Ninject;
using Ninject.Parameters;
using Siemens.Automation.Multiuser.Administration;
using Siemens.Automation.Multiuser.Communication;
using Siemens.Automation.Multiuser.Powertools.Commands.Arguments;
using Siemens.Automation.Multiuser.Powertools.Exceptions;
using Siemens.Automation.Multiuser.Powertools.Resources;
using Siemens.Automation.Multiuser.Powertools.Utilities;
using ArgumentException = Siemens.Automation.Multiuser.Powertools.Exceptions.ArgumentException;

namespace Siemens.Automation.Multiuser.Powertools.Commands
{
    /// <summary>
    /// "project rollback": makes the given revision the project's newest one, through the
    /// administration layer's Project.Rollback (which takes the project lock, downloads the
    /// revision and checks it in again). Its failures are turned into the tool's exceptions by
    /// RollbackProjectCommandExceptionTranslator.
    /// </summary>
    internal class RollbackProjectCommand : TemplateCommand
    {
        private readonly IProjectArgument m_ProjectArgument;
        private readonly int? m_Revision;
        private readonly bool m_IsForced;
        /// <summary>
        /// Created on first use of the ResourceManager property, then shared by all instances.
        /// </summary>
        private static ResourceManager resourceMan;
        /// <summary>
        /// Null until set; GetString with a null culture uses the current UI culture.
        /// </summary>
        private static CultureInfo resourceCulture;

        public RollbackProjectCommand(ICommunicationFacade communicationFacade, ILogger logger, IServerArgument serverArgument,
            IProjectArgument projectArgument, int? revision, bool isForced)
            : base(communicationFacade, logger, serverArgument)
        {
            m_ProjectArgument = projectArgument;
            m_Revision = revision;
            m_IsForced = isForced;
        }

        internal override void Validate()
        {
            ServerArgument.Validate();
            m_ProjectArgument.Validate();
            if (m_Revision == null)
            {
                throw new ArgumentException(MissingRevision + " " + InformMessages.Help, ErrorCode.MissingArgument);
            }
        }

        internal override void Operate()
        {
            var projectName = m_ProjectArgument.ProjectName;
            if (!m_IsForced)
            {
                // The confirmation text is formatted with the project name and the revision. Any
                // key other than Y cancels before the server is contacted.
                Console.Out.WriteLine(string.Format(RollbackConfirm, projectName, m_Revision) + " " + InformMessages.PressYKeyToContinue);
                if (Console.ReadKey(true).Key != ConsoleKey.Y)
                {
                    throw new OperationException(InformMessages.OperationCancelled, ErrorCode.NotConfirmed);
                }
            }

            var serverAddress = new ServerAddress(new Uri(ServerArgument.ServerUri), null);
            try
            {
                using (var kernel = new StandardKernel(new MultiuserAdministrationModule()))
                {
                    // Binding the existing facade as a constant makes every administration object
                    // resolved from this kernel share this command's facade instance.
                    kernel.Bind<ICommunicationFacade>().ToConstant(CommunicationFacade);
                    // Ninject matches a ConstructorArgument by parameter name, so the IServer
                    // implementation's constructor must call its server-address parameter
                    // "address".
                    var server = kernel.Get<IServer>(new ConstructorArgument("address", serverAddress));
                    // Reading Value is safe only because Validate rejected a null revision;
                    // Operate depends on Validate having run first.
                    server.GetProject(projectName).Rollback(m_Revision.Value);
                }
            }
            catch (Exception e) when (!(e is BaseException))
            {
                // The filter lets the tool's own BaseException types pass through unchanged.
                // Everything else, including errors raised while the kernel resolves objects, is
                // translated using the project name.
                throw RollbackProjectCommandExceptionTranslator.TranslateRollbackProjectException(e, projectName);
            }

            Logger.Info(string.Format(RollbackCompleted, projectName, m_Revision));
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    // The base name has to match the full name of the embedded resource in this
                    // assembly, or every string lookup below fails.
                    resourceMan = new ResourceManager("Siemens.Automation.Multiuser.Powertools.Commands.RollbackProjectCommand", typeof(RollbackProjectCommand).Assembly);
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        /// Each property looks up its key again on every access, in the culture held by
        /// resourceCulture. GetString returns null for a key that is absent.
        /// </summary>
        internal static string DirectoryNotAvailable => ResourceManager.GetString("DirectoryNotAvailable", resourceCulture);

        internal static string FailedLockingProject => ResourceManager.GetString("FailedLockingProject", resourceCulture);

        internal static string InvalidCharacters => ResourceManager.GetString("InvalidCharacters", resourceCulture);

        internal static string IOProblem => ResourceManager.GetString("IOProblem", resourceCulture);

        internal static string MissingRevision => ResourceManager.GetString("MissingRevision", resourceCulture);

        internal static string NotSupportedPath => ResourceManager.GetString("NotSupportedPath", resourceCulture);

        internal static string PathTooLong => ResourceManager.GetString("PathTooLong", resourceCulture);

        internal static string ProjectLockNotAvailable => ResourceManager.GetString("ProjectLockNotAvailable", resourceCulture);

        internal static string ResourceLimitReached => ResourceManager.GetString("ResourceLimitReached", resourceCulture);

        internal static string RollbackCompleted => ResourceManager.GetString("RollbackCompleted", resourceCulture);

        internal static string RollbackConfirm => ResourceManager.GetString("RollbackConfirm", resourceCulture);

        internal static string SecurityProblem => ResourceManager.GetString("SecurityProblem", resourceCulture);

        internal static string UnauthorizedAccess => ResourceManager.GetString("UnauthorizedAccess", resourceCulture);
    }
}
