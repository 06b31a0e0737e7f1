/*
 * Declares the factory that turns parsed command-line options into runnable commands. It has 21
 * Create overloads, one per options type. Each returns the shared TemplateCommand base, so the
 * caller drives every command through the same Validate and Operate pair without knowing its
 * concrete class.
 */
using Siemens.Automation.Multiuser.Powertools.Options;
using Siemens.Automation.Multiuser.Powertools.Options.Alert;
using Siemens.Automation.Multiuser.Powertools.Options.Project;
using Siemens.Automation.Multiuser.Powertools.Options.Session;

namespace Siemens.Automation.Multiuser.Powertools.Commands.Factory
{
    /// <summary>
    /// One Create per verb's options; Program picks the overload by the options' runtime type.
    /// </summary>
    internal interface ICommandFactory
    {
        /// <summary>
        /// Overloads are bound by parameter type, so a new verb needs both an options class and a
        /// matching overload here, or no Create accepts it.
        /// </summary>
        TemplateCommand Create(ShowProjectOptions commandOptions);

        TemplateCommand Create(RemoveProjectOptions commandOptions);

        TemplateCommand Create(ExportProjectOptions commandOptions);

        TemplateCommand Create(ImportProjectOptions commandOptions);

        TemplateCommand Create(ImportSessionsOptions commandOptions);

        TemplateCommand Create(ExportSessionsOptions commandOptions);

        TemplateCommand Create(CommissioningOptions commandOptions);

        TemplateCommand Create(ShowSessionOptions commandOptions);

        TemplateCommand Create(RemoveSessionOptions commandOptions);

        TemplateCommand Create(MoveSessionOptions commandOptions);

        TemplateCommand Create(AddUserOptions commandOptions);

        TemplateCommand Create(ShowUserOptions commandOptions);

        TemplateCommand Create(RemoveUserOptions commandOptions);

        TemplateCommand Create(ShowCheckinOptions commandOptions);

        TemplateCommand Create(UnlockProjectOptions commandOptions);

        TemplateCommand Create(RollbackProjectOptions commandOptions);

        TemplateCommand Create(ShowCertificateOptions commandOptions);

        TemplateCommand Create(RemoveCertificateOptions commandOptions);

        TemplateCommand Create(ConfirmCertificateOptions commandOptions);

        TemplateCommand Create(ShowAlertOptions commandOptions);

        TemplateCommand Create(RemoveAlertOptions commandOptions);
    }
}
