using Ninject.Modules;
using Siemens.Automation.Multiuser.Communication.Common.PerformanceMonitoring;

namespace Siemens.Automation.Multiuser.Communication.Common.Timeout
{
    /// <summary>
    /// Binds the one TimeOutConfig of a process. With a profile the module binds the profile too;
    /// without one the kernel must bind PerformanceProfile itself.
    /// </summary>
    public class TimeOutModule : NinjectModule
    {
        private readonly PerformanceProfile? m_PerformanceProfile;

        public TimeOutModule()
        {
        }

        public TimeOutModule(PerformanceProfile performanceProfile)
        {
            m_PerformanceProfile = performanceProfile;
        }

        public override void Load()
        {
            if (m_PerformanceProfile.HasValue)
            {
                Bind<PerformanceProfile>().ToConstant(m_PerformanceProfile.Value);
            }
            // Ninject calls IInitializable.Initialize after construction, so a timeoutconfig.json
            // beside the assembly overrides the profile's values.
            Bind<TimeOutConfig>().ToSelf().InSingletonScope();
        }
    }
}
