using System;

namespace Siemens.Automation.Diagnostics
{
	/// <summary>
	/// Raised once a phase has ended and carries only the phase value.
	/// </summary>
	public class ReportingPhaseFinishedEventArgs : EventArgs
	{
		/// <summary>
		/// Constructor of ReportingPhaseFinishedEventArgs
		/// </summary>
		/// <param name="reportingPhase">What phase is currently in process?</param>
		public ReportingPhaseFinishedEventArgs(ReportingPhase reportingPhase)
		{
			m_ReportingPhase = reportingPhase;
		}

		public ReportingPhase ReportingPhase
		{
			get
			{
				return m_ReportingPhase;
			}
		}

		#region Private member variables
		private ReportingPhase m_ReportingPhase;

		#endregion
	}
}
