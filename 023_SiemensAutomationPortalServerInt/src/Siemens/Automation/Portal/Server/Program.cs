using System;
using log4net;
using Ninject;
using Siemens.Automation.Multiuser.Communication.Common;
using Siemens.Automation.Multiuser.Communication.Common.PerformanceMonitoring;
using Siemens.Automation.Multiuser.Communication.Common.Timeout;
using Siemens.Automation.Portal.Server.Host;
using Siemens.Automation.Portal.Server.Host.Configuration;
using Siemens.Automation.Portal.Server.Host.Logging;
using Siemens.Automation.Portal.Server.Interactive;
using Siemens.Automation.Portal.Server.Service;
using Siemens.Automation.Multiuser.Server.Common.Configuration;
using Siemens.Automation.Multiuser.Server.Common.Lifetime;
using Siemens.Automation.Multiuser.Server.Common.Logging;
using Siemens.Automation.Multiuser.Server.DataAccess;

namespace Siemens.Automation.Portal.Server {
    /// <summary>
    /// Chooses between running as a Windows service and running interactively, based on whether the
    /// process has an interactive session.
    /// </summary>
    internal static class Program
    {
        public static int Main(string[] args)
        {
            // The service control manager starts the process without a user session, so a
            // non-interactive process is treated as the service, and its arguments are not passed
            // on. Under Mono no process is interactive; there the service host (mono-service) is
            // told apart by the run hook it sets in ServiceBase before it calls Main.
            if (!Environment.UserInteractive && (Type.GetType("Mono.Runtime") == null || typeof(System.ServiceProcess.ServiceBase).GetField("RunService", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)?.GetValue(null) != null))
            {
                return ServiceProgram.Main();
            }
            return InteractiveProgram.Main(args);

        }
    }
}
