namespace Siemens.Automation.Multiuser.AccessControl.ServiceContract
{
    /// <summary>
    /// Fault Actions used internally by the service
    /// </summary>
    /// <remarks>Since they are used both at the client and the server side we defined them here for consistency</remarks>
    public static class FaultActions
    {

        /// <summary>
        /// InvalidArgumentAction is sent in case an invalid project name is passed.
        /// </summary>
        public const string InvalidArgumentAction = "http://siemens.example/automation/multiuser/invalidprojectargument";

        /// <summary>
        /// ServerTooBusyAction is sent in case the communicating server is too busy.
        /// </summary>
        public const string ServerTooBusyAction = "http://siemens.example/automation/multiuser/servertoobusy";

    }
}
