namespace Siemens.Automation.Multiuser.Communication.Common.PerformanceMonitoring
{
    /// <summary>
    /// Selects the set of timeouts (see TimeOutConfig) that fits the speed of the network and
    /// machines. Silent is the value of a configuration that names no profile; it gets the Fast
    /// timeouts.
    /// </summary>
    public enum PerformanceProfile
    {
        Silent = 0,
        Fast = 1,
        Middle = 2,
        Slow = 3,
    }
}
