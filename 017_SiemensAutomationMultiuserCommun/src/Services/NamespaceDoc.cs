namespace Siemens.Automation.Multiuser.Communication.Common.Services
{
    /// <summary>
    /// The repository server's folder configuration imports this namespace; none of its types is
    /// called in the code that was shipped, so it holds only this note.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
