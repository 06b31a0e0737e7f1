namespace Siemens.Automation.Multiuser.Powertools.Commands.Arguments
{
    /// <summary>
    /// The server URL given with -s.
    /// </summary>
    internal interface IServerArgument
    {
        string ServerUri { get; }

        /// <summary>
        /// Throws an Exceptions.ArgumentException (MissingArgument or InvalidArgument) when the URL
        /// is missing or not an absolute URL.
        /// </summary>
        void Validate();
    }
}
