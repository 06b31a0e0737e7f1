using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Resources;

using Siemens.Automation.Multiuser.Communication;
using Siemens.Automation.Multiuser.Powertools.Commands;
using Siemens.Automation.Multiuser.Powertools.Utilities;
using Siemens.Automation.Multiuser.Powertools.Utilities.Printing.Style;
using Siemens.Automation.Multiuser.Powertools.Utilities.Settings;

namespace Siemens.Automation.Multiuser.Powertools.Commands
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), DebuggerNonUserCode]
    internal class ShowCertificateCommand : TemplateCommand
    {
        private readonly IAppSettings m_AppSettings;
        private readonly Style m_Style;

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;
        
        public ShowCertificateCommand(ICommunicationFacade communicationFacade, ILogger logger, IAppSettings appSettings, Style style)
            : base(communicationFacade, logger, null)
        {
            m_AppSettings = appSettings;
            m_Style = style;
        }

        internal override void Validate()
        {
            // no validation needed
        }

        internal override void Operate()
        {
            var validCertificates = GetValidCertificates();

            if (validCertificates.Any())
            {
                m_Style.Print(validCertificates);
                return;
            }

            Logger.Info(NoCertificateValidated);
        }

        private IEnumerable<Dictionary<string, string>> GetValidCertificates()
        {
            return GeneratePrintData(GetStoredCertificateValidationSetting());
        }

        private Dictionary<string, string> GetStoredCertificateValidationSetting()
        {
            var storedSetting = (Dictionary<string, string>)m_AppSettings.Load("MUPT_ValidCertificates");
            if (storedSetting == null)
            {
                return new Dictionary<string, string>();
            }
            return storedSetting;
        }

        private static IEnumerable<Dictionary<string, string>> GeneratePrintData(Dictionary<string, string> validCertificates)
        {
            return validCertificates.Select(
                certificate =>
                new Dictionary<string, string>{
                    { "Server URI", certificate.Key },
                    { "Thumbprint", certificate.Value }
                }
            ).ToList();
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ShowCertificateCommand()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Siemens.Automation.Multiuser.Powertools.Commands.ShowCertificateCommand", typeof(ShowCertificateCommand).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string NoCertificateValidated
        {
            get
            {
                return ResourceManager.GetString("NoCertificateValidated", resourceCulture);
            }
        }
    }
}
