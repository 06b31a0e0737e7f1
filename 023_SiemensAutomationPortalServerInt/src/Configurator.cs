/*
 * Shows or changes the server configuration stored in a ConfigFile, reports through IFeedback, and
 * returns 0 on success or 1 on failure. Configure picks the path. Options that carry no change
 * lead to printing the current settings and the access URIs. Otherwise the settings are read, the
 * options are validated and applied to them, and the result is written back and echoed. Both paths
 * read the file first, so an unreadable file stops either one before anything is printed or
 * written.
 */
using System;
using System.Linq;
using Siemens.Automation.Multiuser.Communication.Common.PerformanceMonitoring;
using Siemens.Automation.Multiuser.Communication.Common.Binding;
using Siemens.Automation.Portal.Server.Configuration;
using Siemens.Automation.Portal.Server.Host.Configuration;
using Siemens.Automation.Portal.Server.Interactive.Options;
using Siemens.Automation.Multiuser.Server.Common.Hosting;

namespace Siemens.Automation.Portal.Server.Interactive
{
   internal sealed class Configurator
   {
      private readonly ConfigFile m_ConfigFile;
      private readonly IFeedback m_Feedback;

      public Configurator(ConfigFile configFile, IFeedback feedback)
      {
         m_ConfigFile = configFile;
         m_Feedback = feedback;
      }

      public int Configure(ConfigOptions configOptions)
      {
         if (!configOptions.IsEmpty)
         {
            return ChangeConfig(configOptions);
         }

         return PrintConfig();
      }

      private int ChangeConfig(ConfigOptions configOptions)
      {
         ServerSettings settings;
         // The current settings are loaded first and then changed in place by ApplyTo.
         if (!m_ConfigFile.TryRead(out settings))
         {
            m_Feedback.Error(Resources.The_config_file_is_invalid_and_could_not_be_loaded);
            return 1;
         }

         // Validation runs before ApplyTo, so an invalid option leaves both the loaded settings
         // and the file untouched.
         if (!ValidateOptions(configOptions))
         {
            return 1;
         }

         configOptions.ApplyTo(settings);

         ConfigFileHelper.PrepareDirectory(m_ConfigFile.FileName, m_Feedback);

         m_ConfigFile.Write(settings);
         m_Feedback.Info(Resources.Saved_configuration);

         // The saved settings are echoed so the user sees the values that were actually written.
         m_Feedback.Info(settings.ToString());

         return 0;
      }

      private int PrintConfig()
      {
         ServerSettings settings;
         if (!m_ConfigFile.TryRead(out settings))
         {
            m_Feedback.Error(Resources.The_config_file_is_invalid_and_could_not_be_loaded);
            return 1;
         }
         PrintSettings(settings);
         // The URIs are derived from the binding and port just read, so they match the saved
         // configuration.
         PrintUris(settings.BindingType, settings.ServerPortNumber);
         m_Feedback.Info(string.Empty);
         return 0;
      }

      private void PrintSettings(ServerSettings settings)
      {
         m_Feedback.Info(string.Empty);
         m_Feedback.Info(settings.ToString());
      }

      private void PrintUris(BindingType binding, int port)
      {
         m_Feedback.Info(string.Empty);
         m_Feedback.Info(Resources.Server_can_be_accessed_using_following_URIs);

         foreach (var uri in HostBox.GetUriLines(binding, port))
         {
            m_Feedback.Info(uri);
         }
      }

      private bool ValidateOptions(ConfigOptions options)
      {
         // A profile that is set but whose value matches no declared member, such as a cast
         // integer, is rejected. The message lists every member name joined with ", ". Aggregate
         // needs a non-empty sequence, which holds because the enum declares at least Slow.
         if (options.PerformanceProfile.HasValue && !Enum.IsDefined(typeof(PerformanceProfile), options.PerformanceProfile))
         {
            var performanceProfiles = Enum.GetValues(typeof(PerformanceProfile)).Cast<PerformanceProfile>();
            m_Feedback.Error(string.Format(Resources.Value_0_is_not_a_valid_performance_profile_Allowed_values_are_1, options.PerformanceProfile, performanceProfiles.Select(x => x.ToString()).Aggregate((a, b) => a + ", " + b)));
            return false;
         }

         return true;
      }
   }
}
