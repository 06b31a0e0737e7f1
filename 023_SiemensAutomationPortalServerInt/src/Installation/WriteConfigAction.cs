/*
 * Merges the install options into the configuration file: it reads the current settings, applies
 * the options, prepares the target directory, writes the file and prints the merged result. A file
 * that cannot be read stops the action with false before anything is written. Uninstall leaves the
 * file as it is and returns true, while HasUninstall reports false.
 */
using Siemens.Automation.Multiuser.Server.Common.Diagonstics;
using Siemens.Automation.Multiuser.Server.Common.Configuration;

using Siemens.Automation.Multiuser.Server.Common.Hosting;
using Siemens.Automation.Portal.Server.Configuration;
using Siemens.Automation.Portal.Server.Interactive.Options;

namespace Siemens.Automation.Portal.Server.Interactive.Installation
{
    class WriteConfigAction : IInstallerAction
    {
        private readonly IFeedback m_Feedback;
        private readonly InstallExOptions m_Opts;
        private readonly ConfigFile m_Config;

        public WriteConfigAction(IFeedback feedback, InstallExOptions opts, ConfigFile config)
        {
            m_Feedback = feedback;
            m_Opts = opts;
            m_Config = config;
        }

        public bool Install()
        {
            // Uses the options given to the constructor; Save can also be called with other
            // options.
            return Save(m_Opts);
        }

        public bool Uninstall()
        {
            return true;
        }

        public bool Save(InstallExOptions options)
        {
            m_Feedback.Info(Resources.Saving_configuration);
            using (m_Feedback.BeginScope())
            {
                if (!m_Config.TryRead(out var settings))
                {
                    m_Feedback.Error(Resources.The_config_file_is_invalid_and_could_not_be_loaded);
                    return false;
                }

                // ApplyTo receives the same settings object that is written next, so the options
                // reach the file only through changes made to that object.
                options.ApplyTo(settings);
                
                // Runs before Write, so the file's directory is prepared before the file is
                // written.
                ConfigFileHelper.PrepareDirectory(m_Config.FileName, m_Feedback);
                
                m_Config.Write(settings);

                m_Feedback.Info(Resources.Saved_configuration);
                // Prints the whole merged settings, so the user can check the saved values.
                m_Feedback.Info(settings.ToString());
                return true;
            }
        }

        public bool HasUninstall => false;
    }
}
