/*
 * Publishes two project counts to Windows performance counters in the repository server category,
 * and clears per-project counter instances from the project server category. The counts can be set
 * outright or stepped up and down by one. Both counters are opened writable, so this object owns
 * the values it reports, and Dispose zeroes them before releasing them.
 */
using System;
using System.Diagnostics;
using log4net;
using Siemens.Automation.Multiuser.Server.Common.PerformanceMonitoring;

namespace Siemens.Automation.Portal.Server.Host.PerformanceMonitoring
{
	internal class Perfmon : IDisposable, IPerfmon
	{
		#region private

		private readonly ILog m_Log;

		private readonly PerformanceCounter m_NrOfProjectCounter;
		private readonly PerformanceCounter m_NrOfActiveProjectCounter;

		#endregion private

		#region public

		public Perfmon(ILog log)
		{
			m_Log = log;
			m_NrOfProjectCounter = new PerformanceCounter("TIA-Portal Repository Server", "# of projects", false);
			m_NrOfActiveProjectCounter = new PerformanceCounter("TIA-Portal Repository Server", "# of active projects", false);
			log.Info("Performance monitoring is enabled.");
		}

		public void Dispose()
		{
			// Zeroing before disposal keeps a monitoring tool from showing the last counts after
			// the host has stopped.
			m_NrOfActiveProjectCounter.RawValue = 0;
			m_NrOfProjectCounter.RawValue = 0;

			m_NrOfActiveProjectCounter.Dispose();
			m_NrOfProjectCounter.Dispose();
		}

		public void SetNrOfProjects(long nrOfProjects)
		{
			m_NrOfProjectCounter.RawValue = nrOfProjects;
		}

		public void IncNrOfProjects()
		{
			m_NrOfProjectCounter.Increment();
		}

		public void DecNrOfProjects()
		{
			m_NrOfProjectCounter.Decrement();
		}

		public void SetNrOfActiveProjects(long nrOfActiveProjects)
		{
			m_NrOfActiveProjectCounter.RawValue = nrOfActiveProjects;
		}

		public void IncNrOfActiveProjects()
		{
			m_NrOfActiveProjectCounter.Increment();
		}

		public void DecNrOfActiveProjects()
		{
			m_NrOfActiveProjectCounter.Decrement();
		}

		public void RemoveProjectCounters(string projectName)
		{
			// Without the project category no per-project instance can exist, so there is nothing
			// to remove.
			if (!PerformanceCounterCategory.Exists("TIA-Portal Project Server"))
			{
				return;
			}

			foreach (string counterName in ProjectCounterNames.GetAllCounterNames())
			{
				try
				{
					// Each known counter name is opened for the instance named after the project,
					// and that instance is removed. A failure for one name is logged at debug
					// level, and the loop goes on with the remaining names.
					using (PerformanceCounter projectCounter = new PerformanceCounter("TIA-Portal Project Server", counterName, projectName, false))
					{
						projectCounter.RemoveInstance();
					}
				}
				catch (InvalidOperationException e)
				{
					m_Log.DebugFormat(
						"Could not remove performance counter [{0}] for project [{1}]. It probably does not exist. Exception: {2}",
						counterName,
						projectName,
						e.Message);
				}
			}
		}

		#endregion public
	}
}
