using Siemens.Automation.Portal.Server.ServiceContract;

namespace Siemens.Automation.Portal.Server.ServiceContract
{
    /// <summary>
    ///   Defines the fault actions.
    /// </summary>
    public static class FaultActions
    {
        /// <summary>
        ///   Defines the action for <see cref="PortalServerTooBusyFault" />.
        /// </summary>
        public const string ServerTooBusyAction = "http://siemens.com/automation/multiuser/servertoobusy";

        /// <summary>
        ///   Defines the action for <see cref="InvalidPortalArgumentFault" />.
        /// </summary>
        public const string InvalidArgumentAction = "http://siemens.com/automation/multiuser/invalidportalargument";
    }
}
