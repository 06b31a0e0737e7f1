using Siemens.Automation.Multiuser.Server.DataAccess;

namespace Siemens.Automation.Portal.Server.Host.Configuration
{
	/// <summary>
	/// Aggregates resource limits from TIA portal server config.
	/// </summary>
	internal class PortalServerResourceLimitsConfigs : ProjectRepositoryResourceLimits
	{
		#region constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="PortalServerResourceLimitsConfigs"/> class.
		/// </summary>
		/// <param name="resourceLimits">Config of resource limits.</param>
		public PortalServerResourceLimitsConfigs(ResourceLimits resourceLimits) : base(resourceLimits.MaxTotalProjects)
		{
		}

		#endregion
	}
}
