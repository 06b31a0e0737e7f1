namespace Siemens.Automation.Multiuser.Powertools.Options
{
    /// <summary>
    /// Marks the options of one verb (the object the parser fills and CommandFactory turns into a
    /// command).
    /// </summary>
    internal interface ICommandOptions
    {
    }
}
