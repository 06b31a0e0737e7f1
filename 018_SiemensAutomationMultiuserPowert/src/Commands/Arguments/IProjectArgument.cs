namespace Siemens.Automation.Multiuser.Powertools.Commands.Arguments
{
    /// <summary>
    /// The project name given with -p.
    /// </summary>
    internal interface IProjectArgument
    {
        string ProjectName { get; }

        /// <summary>
        /// Throws an Exceptions.ArgumentException (MissingArgument) when no project is named.
        /// </summary>
        void Validate();
    }
}
