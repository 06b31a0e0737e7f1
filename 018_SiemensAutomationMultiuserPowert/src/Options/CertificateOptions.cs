/*
 * Groups the certificate command's show, remove and confirm sub-verbs for the CommandLine parser,
 * which fills the property whose verb name is given, and names the command's object "certificate".
 */
using CommandLine;

namespace Siemens.Automation.Multiuser.Powertools.Options
{
    internal class CertificateOptions : ObjectOptionsBase
    {
        [VerbOption("show", HelpText = "Shows all saved valid certificates.")]
        public ShowCertificateOptions Show { get; set; }
        
        [VerbOption("remove", HelpText = "Removes the specified certificate from the settings.")]
        public RemoveCertificateOptions Remove { get; set; }

        [VerbOption("confirm", HelpText = "Saves the certifate provided by the server to the list of valid certificates.")]
        public ConfirmCertificateOptions Confirm { get; set; }

        public override string ObjectName => "certificate";
    }
}
