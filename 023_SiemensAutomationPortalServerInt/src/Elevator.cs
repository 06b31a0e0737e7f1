/*
 * Checks whether the process has administrator rights and, if the user agrees, reopens the current
 * command in an elevated command window. EnsureAdmin returns true only when the process is already
 * elevated. When it starts an elevated copy it still returns false, so the caller ends this run
 * and the new window repeats the command.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Security;
using System.Security.Principal;

namespace Siemens.Automation.Portal.Server.Interactive
{
   internal static class Elevator
   {
      public static bool IsAmin()
      {
         using (var identity = WindowsIdentity.GetCurrent())
         {
            if (identity == null)
            {
               throw new SecurityException("Failed to get windows identity of current user.");
            }

            var principal = new WindowsPrincipal(identity);

            // Under User Account Control, a member of Administrators whose token is not elevated
            // still gets false here.
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
         }
      }

      public static bool EnsureAdmin(IFeedback feedback)
      {
         if (IsAmin())
         {
            return true;
         }

         feedback.Error(Resources.The_requested_operation_requires_elevated_rights);
         feedback.Warning(Resources.Program_will_now_be_restarted_with_elevated_rights);
         feedback.Warning(Resources.Alternatively_you_can_use_Run_as_administrator_context_menu_to_start_command_prompt_and_try_again);

         // Because the default is false, a forced or silent feedback declines the relaunch.
         if (feedback.Decision(Resources.Do_you_want_to_proceed, false))
         {
            Elevate(feedback);
         }

         return false;
      }

      private static void Elevate(IFeedback feedback)
      {
         var startInfo = new ProcessStartInfo("cmd");
         // /K keeps the new window open after the command finishes. cd /d switches drive and
         // folder, so relative paths resolve as they did here.
         startInfo.Arguments = string.Format("/K \"cd /d {0} & {1}\"", Environment.CurrentDirectory, Environment.CommandLine);
         // Shell execution is required for the runas verb to raise the elevation prompt.
         startInfo.UseShellExecute = true;
         startInfo.Verb = "runas";

         try
         {
            // The using only releases the process handle; this process does not wait for the
            // elevated window.
            using (Process.Start(startInfo))
            {
            }
         }
         catch (Win32Exception ex)
         {
            // Process.Start raises Win32Exception when the elevation prompt is declined or the
            // launch fails.
            feedback.Error(string.Format(Resources.Failed_with_exit_code_0, ex.ErrorCode));
         }
      }
   }
}
