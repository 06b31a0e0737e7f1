/*
 * Carries event data for a plugin about to run in a reporting phase: its index, the phase and its
 * description. It derives from CancelEventArgs, so handlers also get a settable Cancel flag along
 * with these values, which cannot be changed.
 */
using System.ComponentModel;
using System.Xml.XPath;

namespace Siemens.Automation.Diagnostics
{
	public class PlugInProcessingEventArgs : CancelEventArgs
	{
		#region Constructor
		public PlugInProcessingEventArgs(int plugInIndex, ReportingPhase reportingPhase, IPlugInDescription plugInDescription)
		{
			m_PlugInIndex = plugInIndex;
			m_ReportingPhase = reportingPhase;
			m_PlugInDescription = plugInDescription;
		}

		#endregion
		#region Properties

		public int PlugInIndex
		{
			get
			{
				return m_PlugInIndex;
			}
		}

		public ReportingPhase ReportingPhase
		{
			get
			{
				return m_ReportingPhase;
			}
		}
		public IPlugInDescription PlugInDescription
		{
			get
			{
				return m_PlugInDescription;
			}
		}
		#endregion

		#region Private member variables
		private int m_PlugInIndex;
		private ReportingPhase m_ReportingPhase;
		private IPlugInDescription m_PlugInDescription;
		#endregion
	}
}
