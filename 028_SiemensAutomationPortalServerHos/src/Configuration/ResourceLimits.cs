namespace Siemens.Automation.Portal.Server.Host.Configuration
{
	/// <summary>
	/// Represents the resource limits configured via command line parameters.
	/// </summary>
	internal class ResourceLimits
	{
		#region constants

		/// <summary>
		/// These defaults apply when no limits are given; the parameterized constructor is private.
		/// </summary>
		private const int s_DefaultMaxTotalProjects = 1000;
		private const int s_DefaultMaxRunningProjects = 100;

		#endregion constants

		#region private

		private readonly int m_MaxTotalProjects;
		private readonly int m_MaxRunningProjects;

		#endregion private

		#region constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="ResourceLimits" /> class.
		/// Initializes instance with default values.
		/// </summary>
		public ResourceLimits() : this(s_DefaultMaxTotalProjects, s_DefaultMaxRunningProjects) { }

		/// <summary>
		/// The values are stored as given without range checks.
		/// </summary>
		private ResourceLimits(int maxTotalProjects, int maxRunningProjects)
		{
			m_MaxTotalProjects = maxTotalProjects;
			m_MaxRunningProjects = maxRunningProjects;
		}

		#endregion constructor

		#region properties

		/// <summary>
		/// Maximum number of total projects.
		/// </summary>
		public int MaxTotalProjects => m_MaxTotalProjects;

		/// <summary>
		/// Maximum number of running projects.
		/// </summary>
		public int MaxRunningProjects => m_MaxRunningProjects;

		#endregion
	}
}
