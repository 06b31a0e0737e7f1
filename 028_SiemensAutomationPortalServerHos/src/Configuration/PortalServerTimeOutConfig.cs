using Siemens.Automation.Multiuser.Communication.Common.Timeout;
using Siemens.Automation.Multiuser.Server.DataAccess;

namespace Siemens.Automation.Portal.Server.Host.Configuration
{
	/// <summary>
	/// Aggregates timeout properties from TIA portal server config.
	/// </summary>
	internal class PortalServerTimeOutConfig : ProjectRepositoryTimeOutConfig
	{
		#region constructor

		/// <summary>
		/// Initializes instance of <see cref="PortalServerTimeOutConfig"/>
		/// </summary>
		/// <param name="timeOutConfig">Instance of <see cref="TimeOutConfig"/></param>
		public PortalServerTimeOutConfig(TimeOutConfig timeOutConfig) : base(timeOutConfig.ProjectLockTimeOut)
		{
		}

		#endregion constructor
	}
}
