using System.ComponentModel;

namespace Siemens.Automation.Diagnostics
{
	/// <summary>
	/// Handlers can set Cancel to ask that the phase not run.
	/// </summary>
	public class ReportingPhaseStartedEventArgs : CancelEventArgs
	{
		/// <summary>
		/// Constructor of ReportingPhaseStartedEventArgs
		/// </summary>
		/// <param name="numberOfPlugIns">How many plugins shall be processed?</param>
		/// <param name="reportingPhase">What phase is currently in process?</param>
		public ReportingPhaseStartedEventArgs(int numberOfPlugIns, ReportingPhase reportingPhase)
		{
			m_NumberOfPlugIns = numberOfPlugIns;
			m_ReportingPhase = reportingPhase;
		}

		/// <summary>
		/// This is the count of plug-ins the phase is set to process, as passed in, and is not
		/// checked against zero or negative values.
		/// </summary>
		public int NumberOfPlugIns
		{
			get
			{
				return m_NumberOfPlugIns;
			}
		}
		
		public ReportingPhase ReportingPhase
		{
			get
			{
				return m_ReportingPhase;
			}
		}

		#region Private member variables
		private int m_NumberOfPlugIns;
		private ReportingPhase m_ReportingPhase;

		#endregion
	}
}
