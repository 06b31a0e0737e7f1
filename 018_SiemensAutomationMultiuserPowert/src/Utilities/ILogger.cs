namespace Siemens.Automation.Multiuser.Powertools.Utilities
{
    /// <summary>
    /// Where the commands report: results and information to Info, failures to Error.
    /// </summary>
    internal interface ILogger
    {
        void Error(string text);

        void Info(string text);
    }
}
