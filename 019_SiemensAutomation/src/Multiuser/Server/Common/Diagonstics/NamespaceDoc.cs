namespace Siemens.Automation.Multiuser.Server.Common.Diagonstics
{
    /// <summary>
    /// The installation actions of the server program import this namespace; none of its types
    /// is called in the code that was shipped, so it holds only this note.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
