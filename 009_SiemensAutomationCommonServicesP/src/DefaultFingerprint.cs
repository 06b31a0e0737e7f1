namespace Siemens.Automation.CommonServices.ProjectDelta
{
    /// <summary>
    /// <see cref="Fingerprint"/> used by the <see cref="DefaultFileDiffGenerator"/>
    /// </summary>
    [TypeKey("default")]
    class DefaultFingerprint: FileFingerprint
    {
    }
}
