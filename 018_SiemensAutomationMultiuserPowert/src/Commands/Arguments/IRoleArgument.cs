namespace Siemens.Automation.Multiuser.Powertools.Commands.Arguments
{
    /// <summary>
    /// The role given with -r, checked against the roles the server (or project) knows.
    /// </summary>
    internal interface IRoleArgument
    {
        /// <summary>
        /// The role as the server spells it, once Validate has found it; the text given before.
        /// </summary>
        string RoleName { get; }

        void Validate();
    }
}
