/*
 * Status code with Ok at zero, Undef below it and Error above.
 */
namespace Siemens.Automation.CommonTrace.Global
{
    using Siemens.Automation.ComponentContracts;

    [InternalUse]
    public enum Status
    {
        Undef = -1,
        Ok = 0,
        Error = 100
    }
}
