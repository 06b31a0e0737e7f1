/*
 * Carries the results for one plugin after it has run in a reporting phase: its index, the phase,
 * its description, and flags for warnings and errors. The constructor sets every value, and the
 * properties only read them.
 */
using System;
using System.Xml.XPath;

namespace Siemens.Automation.Diagnostics
{
	public class PlugInProcessedEventArgs : EventArgs
	{
		#region Constructor
		/// <summary>
		/// hasWarnings comes before hasErrors, so a call site that swaps the two booleans still
		/// compiles but reports them the wrong way round.
		/// </summary>
		public PlugInProcessedEventArgs(int plugInIndex, ReportingPhase reportingPhase, bool hasWarnings, bool hasErrors, IPlugInDescription plugInDescription)
		{
			m_PlugInIndex = plugInIndex;
			m_ReportingPhase = reportingPhase;
			m_PlugInDescription = plugInDescription;
			m_HasErrors = hasErrors;
			m_HasWarnings = hasWarnings;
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
		public bool HasWarnings
		{
			get
			{
				return m_HasWarnings;
			}
		}
		public bool HasErrors
		{
			get
			{
				return m_HasErrors;
			}
		}
		#endregion

		#region Private member variables
		private int m_PlugInIndex;
		private bool m_HasWarnings;
		private bool m_HasErrors;
		private ReportingPhase m_ReportingPhase;
		private IPlugInDescription m_PlugInDescription;
		#endregion
	}
}
