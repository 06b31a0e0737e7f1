using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;

namespace Siemens.Automation.Diagnostics.Install
{
	/// <summary>
	/// An installer for custom eventlog source
	/// </summary>
	[RunInstaller(true)]
	public class EventLogInstaller : Installer
	{
		private System.Diagnostics.EventLogInstaller m_EventLogInstaller;

        /// <summary>
        /// Constructor of EventLogInstaller class.
        /// </summary>
		public EventLogInstaller()
		{
			m_EventLogInstaller = new System.Diagnostics.EventLogInstaller();
            // This source name must match the one the event log writer uses; registering it needs
            // administrative rights at install time.
            m_EventLogInstaller.Source = "Siemens Automation Diagnostics";

			Installers.Add(m_EventLogInstaller);
		}
	}
}
