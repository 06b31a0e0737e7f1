#define CODE_ANALYSIS
#region Namespace Definition
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Resources;
using Siemens.Automation.Multiuser.Powertools.Exceptions;
using Siemens.Automation.Multiuser.Communication.Facade;
using Siemens.Automation.Multiuser.Communication;
using Siemens.Automation.Multiuser.Powertools.Resources;
using Siemens.Automation.Multiuser.Powertools.Utilities;
using Siemens.Automation.Multiuser.Powertools.Utilities.Settings;
#endregion

namespace Siemens.Automation.Multiuser.Powertools.Commands
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [DebuggerNonUserCode]
    internal class ConfirmCertificateCommand : TemplateCommand
    {
        #region Fields
        private readonly string m_ServerUri;
        private readonly bool m_IsForced;
        private readonly IAppSettings m_AppSettings;
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        #endregion 

        #region Constructors

        public ConfirmCertificateCommand(ICommunicationFacade communicationFacade, ILogger logger,
            IAppSettings appSettings, string serverUri, bool isForced)
            : base(communicationFacade, logger, null)
        {
            m_ServerUri = serverUri;
            m_IsForced = isForced;
            m_AppSettings = appSettings;
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ConfirmCertificateCommand()
        {
        }
        #endregion Constructors

        #region Public Methods
        internal override void Validate()
        {
            var uri = new Uri(m_ServerUri);
            if (!uri.Scheme.Equals(Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase))
            {
                throw new Exceptions.ArgumentException(NotAHttpsUrl, ErrorCode.InvalidArgument);
            }
        }
        #endregion


        #region Internal Methods

        internal override void Operate()
        {
            var communicationFacadeInstance = new CommunicationFacade(new CertificateValidator(m_AppSettings, 
                m_IsForced).IsCertificateValid, new CredentialsProvider().AskUserForAlternateCredentials, null, null);
            try
            {
                communicationFacadeInstance.Ping(new ServerAddress(new Uri(m_ServerUri), null));
            }
            catch (ServerUnreachableException exception)
            {
                throw new ServerNotReachableException(exception);
            }
            catch (ServerFaultException exception)
            {
                throw new ServerProblemException(exception);
            }
            catch (OperationCanceledException ex)
            {
                throw new MultiuserServerException(InformMessages.OperationCancelled, ex, ErrorCode.OperationCancelled);
            }
        }
        #endregion

        #region Resources

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("Siemens.Automation.Multiuser.Powertools.Commands.ConfirmCertificateCommand",
                        typeof(ConfirmCertificateCommand).Assembly);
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

        internal static string NotAHttpsUrl
        {
            get { return ResourceManager.GetString("NotAHttpsUrl", resourceCulture); }
        }

        #endregion
    }
}
