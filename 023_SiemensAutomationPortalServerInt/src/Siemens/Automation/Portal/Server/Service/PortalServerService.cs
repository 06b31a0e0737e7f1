/*
 * Windows service wrapper that opens the repository host when the service control manager starts
 * the service and closes it when the service stops. The host box comes in through the constructor
 * and the logger through property injection. ServiceName is set from ProductInfo in the
 * constructor, before the service is handed to ServiceBase.Run.
 */
using System.ComponentModel;
using System.ServiceProcess;
using log4net;
using Ninject;
using Siemens.Automation.Portal.Server.Host;
using Siemens.Automation.Multiuser.Server.Common;
using Siemens.Automation.Multiuser.Server.Common.Hosting;
using Siemens.Automation.Multiuser.Server.Common.Logging;

namespace Siemens.Automation.Portal.Server.Service
{
    internal class PortalServerService : ServiceBase
    {
        private readonly RepositoryHostBox m_HostBox;
        private IContainer components;

        [Inject]
        public ILog Log
        {
            get { return m_Log; }
            set
            {
                // A null logger falls back to NullLog, so the Log calls in OnStart and OnStop
                // never need a null check.
                m_Log = value ?? NullLog.Instance;
            }
        }

        private ILog m_Log = NullLog.Instance;

        public PortalServerService(RepositoryHostBox hostBox)
        {
            m_HostBox = hostBox;
            ServiceName = ProductInfo.ServiceName;
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            Log.Info("Windows service is started.");
            // These are the start parameters passed by the service control manager, not the
            // process command line, and they are empty when none were given.
            Log.DebugFormat("Service start arguments: {0}", string.Join(" ", args));
            m_HostBox.Open();
        }

        protected override void OnStop()
        {
            m_HostBox.Close();
            Log.Info("Windows service is stopped.");
        }

        protected override void Dispose(bool disposing)
        {
            // The components container is created in InitializeComponent and disposed only on
            // explicit disposal, not from a finalizer.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
