/*
 * Removes one server's entry from the locally saved map of confirmed certificates, with no server
 * call. Validate requires a well-formed absolute URL. Operate normalizes it, loads the map from
 * the app settings, asks for the Y key unless forced, then deletes the entry and saves the whole
 * map back.
 */
using System;
using System.Collections.Generic;
using Siemens.Automation.Multiuser.Communication;
using Siemens.Automation.Multiuser.Powertools.Exceptions;
using Siemens.Automation.Multiuser.Powertools.Resources;
using Siemens.Automation.Multiuser.Powertools.Utilities;
using Siemens.Automation.Multiuser.Powertools.Utilities.Settings;
using ArgumentException = Siemens.Automation.Multiuser.Powertools.Exceptions.ArgumentException;

namespace Siemens.Automation.Multiuser.Powertools.Commands
{
    /// <summary>
    /// "certificate remove": forgets the certificate confirmed for the server URL (the local
    /// settings only), so its next use asks again.
    /// </summary>
    internal class RemoveCertificateCommand : TemplateCommand
    {
        /// <summary>
        /// Settings key under which the map from absolute server URI to a string value is stored.
        /// </summary>
        private const string ValidCertificatesKey = "MUPT_ValidCertificates";

        private readonly IAppSettings m_AppSettings;
        private readonly string m_ServerUri;
        private readonly bool m_IsForced;

        public RemoveCertificateCommand(ICommunicationFacade communicationFacade, ILogger logger, IAppSettings appSettings, string serverUri, bool isForced)
            : base(communicationFacade, logger, null)
        {
            m_AppSettings = appSettings;
            m_ServerUri = serverUri;
            m_IsForced = isForced;
        }

        internal override void Validate()
        {
            Uri uri;
            if (string.IsNullOrWhiteSpace(m_ServerUri))
            {
                throw new ArgumentException("The server URL is missing. " + InformMessages.Help, ErrorCode.MissingArgument);
            }

            // A host without a scheme, such as "myserver", fails as not absolute and is reported
            // as InvalidArgument.
            if (!Uri.TryCreate(m_ServerUri, UriKind.Absolute, out uri))
            {
                throw new ArgumentException("The server URL '" + m_ServerUri + "' is not valid. " + InformMessages.Help, ErrorCode.InvalidArgument);
            }
        }

        internal override void Operate()
        {
            // Stored under the absolute URI, as CertificateValidator saves it.
            var key = new Uri(m_ServerUri).AbsoluteUri;
            // When nothing has been saved yet, Load yields null, which is replaced by an empty map
            // so the lookup below reports that no certificate exists.
            var validCertificates = (Dictionary<string, string>)m_AppSettings.Load(ValidCertificatesKey) ?? new Dictionary<string, string>();
            if (!validCertificates.ContainsKey(key))
            {
                Logger.Info("There is no saved certificate for " + key + ".");
                return;
            }

            if (!m_IsForced)
            {
                Console.Out.WriteLine("The certificate of " + key + " is removed from the list of valid certificates. " + InformMessages.PressYKeyToContinue);
                // Any key other than Y cancels before the map is changed.
                if (Console.ReadKey(true).Key != ConsoleKey.Y)
                {
                    throw new OperationException(InformMessages.OperationCancelled, ErrorCode.NotConfirmed);
                }
            }

            validCertificates.Remove(key);
            m_AppSettings.Save(ValidCertificatesKey, validCertificates);
            Logger.Info("The certificate of " + key + " has been removed.");
        }
    }
}
