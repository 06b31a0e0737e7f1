/*
 * Defines the abstract base for report plugins, which holds the plugin, global and report
 * configurations for the time between Initialize and Close. Initialize rejects any null argument
 * and then passes all three to InternalInitialize, which stores them. Close calls InternalClose,
 * which clears them again. The public properties and the Is...Present flags only read these stored
 * fields, so they have values only after Initialize has run.
 */
#region Using directives

using System;

#endregion

namespace Siemens.Automation.Diagnostics
{
	public abstract class PlugInBaseReport : PlugInBase, IPlugIn
	{
		#region Constructor
		
		/// <summary>
		/// Constructor
		/// </summary>
		protected PlugInBaseReport()
		{
		}
		#endregion

		#region Public members
		/// <summary>
		/// True from a successful Initialize until Close, provided an override of
		/// InternalInitialize still calls this base method.
		/// </summary>
		public bool IsPlugInConfigurationPresent
		{
			get
			{
				return (m_PlugInConfiguration != null);
			}

		}
		public bool IsReportConfigurationPresent
		{
			get
			{
				return (m_ReportConfiguration != null);
			}

		}

		public bool IsGlobalConfigurationPresent
		{
			get
			{
				return (m_GlobalConfiguration != null);
			}

		}

		public IPlugInConfiguration PlugInConfiguration
		{
			get
			{
				return m_PlugInConfiguration;
			}
		}

		public IReportConfiguration ReportConfiguration
		{
			get
			{
				return m_ReportConfiguration;
			}
		}

		public IGlobalConfiguration GlobalConfiguration
		{
			get
			{
				return m_GlobalConfiguration;
			}
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Generic Initialize method. DON'T override this method, but override the
		/// InternalInitialize method.
		/// </summary>
		public void Initialize(IPlugInConfiguration plugInConfiguration, IGlobalConfiguration globalConfiguration, IReportConfiguration reportConfiguration)
		{
			// All three checks run before InternalInitialize, so a null argument throws and leaves
			// any configurations stored earlier unchanged.
			if (plugInConfiguration == null)
			{
				throw new ArgumentNullException("plugInConfiguration", "Value must not be null!");
			}

			if (globalConfiguration == null)
			{
				throw new ArgumentNullException("globalConfiguration", "Value must not be null!");
			}

			if (reportConfiguration == null)
			{
				throw new ArgumentNullException("reportConfiguration", "Value must not be null!");
			}

			InternalInitialize(plugInConfiguration, globalConfiguration, reportConfiguration);
		}

		/// <summary>
		/// Generic Close method. DON'T override this method. Instead override the 
		/// InternalClose method.
		/// </summary>
		public void Close()
		{
			InternalClose();
		}
		#endregion

		#region protected members

		/// <summary>
		/// Overrides must call this base method, or the configuration properties stay null and the
		/// Is...Present flags stay false.
		/// </summary>
		protected virtual void InternalInitialize(IPlugInConfiguration plugInConfiguration, IGlobalConfiguration globalConfiguration, IReportConfiguration reportConfiguration)
		{
			// store the given settings in private members
			m_PlugInConfiguration = plugInConfiguration;
			m_GlobalConfiguration = globalConfiguration;
			m_ReportConfiguration = reportConfiguration;
		}

		/// <summary>
		/// After this runs, the three configuration properties return null and every Is...Present
		/// flag is false; a later Initialize can set them again.
		/// </summary>
		protected virtual void InternalClose()
		{
			m_PlugInConfiguration = null;
			m_GlobalConfiguration = null;
			m_ReportConfiguration = null;
		}
		#endregion

		#region Private member variables
		private IPlugInConfiguration m_PlugInConfiguration;
		private IReportConfiguration m_ReportConfiguration;
		private IGlobalConfiguration m_GlobalConfiguration;
		#endregion

	}
}
