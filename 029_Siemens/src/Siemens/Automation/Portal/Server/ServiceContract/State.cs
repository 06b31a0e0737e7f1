namespace Siemens.Automation.Portal.Server.ServiceContract
{
    /// <summary>
    ///   Defines the different states of a project
    /// </summary>
    public enum State
    {
        /// <summary>
        ///   Project has no state
        /// </summary>
        None = 0, 
        /// <summary>
        ///   The project is created.
        /// </summary>
        Created, 
        /// <summary>
        ///   The project service is running.
        /// </summary>
        ReadyToBeUsed, 
        /// <summary>
        ///   Not used
        /// </summary>
        Disabled, 
        /// <summary>
        /// The project is deleting.
        /// </summary>
        Deleting
    }
}
