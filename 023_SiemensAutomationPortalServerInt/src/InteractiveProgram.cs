/*
 * Serves as the entry point of the console tool: it fixes the thread culture, wires dependencies
 * in a Ninject kernel, and dispatches the parsed command-line verb to a matching Run overload.
 * Overloads for commands that change the system first pass Elevator.EnsureAdmin. Forceable
 * commands run inside ForceDefaultsIf so prompts answer with defaults. The work itself goes to
 * ServiceInstallHelper, Installer, Configurator or LogZipper. The returned integer becomes the
 * exit code: 1 where a command is refused here, -1 when parsing fails, and otherwise whatever the
 * delegate returns.
 */
using System.Globalization;
using System.ServiceProcess;
using System.Threading;
using CommandLine;
using Ninject;
using Siemens.Automation.Multiuser.Server.Common.Logging;
using Siemens.Automation.Portal.Server.Configuration;
using Siemens.Automation.Portal.Server.Host.Configuration;
using Siemens.Automation.Portal.Server.Interactive.Installation;
using Siemens.Automation.Portal.Server.Interactive.Options;

namespace Siemens.Automation.Portal.Server.Interactive
{
   internal sealed class InteractiveProgram
   {
      private readonly IFeedback m_Feedback;
      private readonly Configurator m_Configurator;
      private readonly ServiceInstallHelper m_ServiceInstallHelper;
      private readonly Installer m_Installer;
      private readonly Parser m_Parser;
      private readonly LogZipper m_Zipper;

      public static int Main(string[] args)
      {
         var culture = CultureInfo.GetCultureInfo("en-us");
         Thread.CurrentThread.CurrentUICulture = culture;
         // Both cultures are fixed to en-us so resource texts and formatted numbers and dates look
         // the same on every machine.
         Thread.CurrentThread.CurrentCulture = culture;

         using (var kernel = new StandardKernel())
         {
            // Logging is bound to a no-op logger, so components that log through log4net write
            // nothing in this tool.
            kernel.Bind<log4net.ILog>().ToConstant(NullLog.Instance);
            kernel.Bind<ResourceLimits>().ToSelf().InSingletonScope();
            kernel.Bind<Installer>().ToSelf();
            kernel.Bind<ConfigFile>().ToSelf().InSingletonScope();
            // As a singleton, one ConsoleFeedback is shared with everything the kernel builds,
            // including Configurator and LogZipper. A ForceDefaults handle opened in this class
            // therefore also governs their prompts.
            kernel.Bind<IFeedback>().To<ConsoleFeedback>().InSingletonScope();
            kernel.Bind<ServiceInstallHelper>().ToSelf();
            kernel.Bind<Parser>().ToConstant(Parser.Default);
            kernel.Bind<InteractiveProgram>().ToSelf();
            kernel.Bind<LogZipper>().ToSelf();
            // Configurator has no explicit binding; Ninject builds concrete classes on request.
            // Disposing the kernel after Run returns releases the singletons it created.
            return kernel.Get<InteractiveProgram>().Run(args);
         }
      }

      public InteractiveProgram(IFeedback feedback, Configurator configurator, ServiceInstallHelper serviceInstallHelper, Installer installer, Parser parser, LogZipper zipper)
      {
         m_Feedback = feedback;
         m_Configurator = configurator;
         m_ServiceInstallHelper = serviceInstallHelper;
         m_Installer = installer;
         m_Parser = parser;
         m_Zipper = zipper;
      }

      public int Run(string[] args)
      {
         object options = null;
         // The callback stores the recognised verb's options object, which the dynamic call below
         // dispatches on.
         if (m_Parser.ParseArgumentsStrict(args, new AllOptions(), (verb, verbOptions) => options = verbOptions))
         {
            // The cast to dynamic picks the Run overload by the runtime type of the verb options,
            // so each verb options class needs a matching public overload here.
            return Run((dynamic)options);
         }

         return -1;
      }

      public int Run(InstallServiceOptions opts)
      {
         if (!Elevator.EnsureAdmin(m_Feedback))
         {
            return 1;
         }

         return m_ServiceInstallHelper.Install();
      }

      public int Run(InstallExOptions opts)
      {
         if (!Elevator.EnsureAdmin(m_Feedback))
         {
            return 1;
         }

         // Disposing the handle turns forcing off again even if Install throws.
         using (m_Feedback.ForceDefaultsIf(opts.Force))
         {
            return m_Installer.Install(opts);
         }
      }

      public int Run(UninstallExOptions opts)
      {
         if (!Elevator.EnsureAdmin(m_Feedback))
         {
            return 1;
         }

         using (m_Feedback.ForceDefaultsIf(opts.Force))
         {
            return m_Installer.Uninstall();
         }
      }

      public int Run(ConfigOptions opts)
      {
         // Reading the configuration needs no elevation; only a change does.
         if (!opts.IsEmpty)
         {
            if (!Elevator.EnsureAdmin(m_Feedback))
            {
               return 1;
            }
         }
         return m_Configurator.Configure(opts);
      }

      public int Run(StartOptions opts)
      {
         if (!Elevator.EnsureAdmin(m_Feedback))
         {
            return 1;
         }
         return m_ServiceInstallHelper.Start();
      }

      public int Run(StopServiceOptions opts)
      {
         if (!Elevator.EnsureAdmin(m_Feedback))
         {
            return 1;
         }

         using (m_Feedback.ForceDefaultsIf(opts.Force))
         {
            return m_ServiceInstallHelper.Stop();
         }
      }

      /// <summary>
      /// Status and log zipping run without the admin check.
      /// </summary>
      public int Run(StatusOptions opts)
      {
         return m_ServiceInstallHelper.ShowStatus();
      }

      public int Run(ZipLogsOption opts)
      {
         using (m_Feedback.ForceDefaultsIf(opts.Force))
         {
            // Zip reports success as a bool, which is mapped here to exit code 0 or 1.
            return m_Zipper.Zip(opts.FileName) ? 0 : 1;
         }
      }
      
      public int Run(ChangeCertificateOptions opts)
      {
         if (!Elevator.EnsureAdmin(m_Feedback))
         {
            return 1;
         }

         using (m_Feedback.ForceDefaultsIf(opts.Force))
         {
            return m_Installer.ChangeCertificate(opts.CertHash);
         }
      }
   }
}
