/*
 * Decides whether a server certificate is accepted for a repository URI by remembering one trusted
 * thumbprint per absolute URI in the app settings. IsCertificateValid loads that map and accepts
 * at once when the stored thumbprint matches. Otherwise it accepts only in force mode or when the
 * console user presses Y, and in that case it writes the updated map back. A certificate that
 * changes for a known URI therefore prompts again and, if accepted, replaces the old thumbprint.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;
using Siemens.Automation.Multiuser.Powertools.Utilities;
using Siemens.Automation.Multiuser.Powertools.Utilities.Settings;

namespace Siemens.Automation.Multiuser.Powertools
{
	partial class CertificateValidator
	{
		internal CertificateValidator(IAppSettings appSettings, bool force = false)
		{
			m_AppSettings = appSettings;
			m_Force = force;
		}

		internal bool IsCertificateValid(Uri repositoryUri, X509Certificate certificate, X509Chain certificateChain)
		{
			var certificate2 = new X509Certificate2(certificate);

			var storedCertificateValidation = GetStoredCertificateValidationSetting();
			// Both conditions are needed: a URI whose stored thumbprint differs falls through to
			// the prompt rather than being trusted.
			if (storedCertificateValidation.ContainsKey(repositoryUri.AbsoluteUri) && storedCertificateValidation[repositoryUri.AbsoluteUri] == certificate2.Thumbprint)
				return true;

			if (m_Force || AskUserToTrustCertificate(repositoryUri, certificate) == ConsoleKey.Y)
			{
				// Stored under AbsoluteUri, the key the lookup above uses.
				AddOrUpdateValidCertificates(repositoryUri.AbsoluteUri, certificate2.Thumbprint, storedCertificateValidation);
				StoreCertificateValidationSetting(storedCertificateValidation);
				return true;
			}

			return false;
		}

		static ConsoleKey AskUserToTrustCertificate(Uri repositoryUri, X509Certificate certificate)
		{
			Console.WriteLine(TrustInvalidCertificatePrompt, ToIndentedString(repositoryUri), ToIndentedString(certificate));
			// Intercept keeps the pressed key from echoing; any key other than Y counts as
			// refusal.
			return Console.ReadKey(intercept: true).Key;
		}

		Dictionary<string, string> GetStoredCertificateValidationSetting()
		{
			var setting = m_AppSettings.Load(MUPT_VALID_CERTIFICATES);
			// A missing setting yields an empty map, so first use simply prompts; a stored value
			// of another type fails the cast.
			return null == setting ? new Dictionary<string, string>() : (Dictionary<string, string>)setting;
		}

		void StoreCertificateValidationSetting(Dictionary<string, string> validCertificates)
		{
			m_AppSettings.Save(MUPT_VALID_CERTIFICATES, validCertificates);
		}

		void AddOrUpdateValidCertificates(string repositoryUri, string thumbPrint, Dictionary<string, string> validCertificates)
		{
			if(validCertificates.ContainsKey(repositoryUri))
			{
				validCertificates[repositoryUri] = thumbPrint;
			}
			else
			{
				validCertificates.Add(repositoryUri, thumbPrint);
			}
		}

		static string ToIndentedString(object o, string indent = "\t")
		{
			// Prefixes the first line and every line after a newline, so each line of a multi-line
			// certificate dump starts with a tab.
			return indent + o.ToString().Replace("\n", "\n" + indent);
		}

		private const string MUPT_VALID_CERTIFICATES = "MUPT_ValidCertificates";

		private readonly IAppSettings m_AppSettings;
		private readonly bool m_Force;
	}
}
