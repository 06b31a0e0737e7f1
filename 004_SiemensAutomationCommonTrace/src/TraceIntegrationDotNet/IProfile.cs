/*
 * Profiling contract: Start and Stop mark an int profile point with a message, or with a format
 * and fixed or params arguments, the same overload shape the tracers use.
 */
namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
    using Siemens.Automation.ComponentContracts;

    [InternalUse]
    public interface IProfile
    {
        #region Methods
        void Start(int profilePoint, string message);
        void Start(int profilePoint, string format, object arg1);
        void Start(int profilePoint, string format, object arg1, object arg2);
        void Start(int profilePoint, string format, object arg1, object arg2, object arg3);
        void Start(int profilePoint, string format, params object[] args);

        void Stop(int profilePoint, string message);
        void Stop(int profilePoint, string format, object arg1);
        void Stop(int profilePoint, string format, object arg1, object arg2);
        void Stop(int profilePoint, string format, object arg1, object arg2, object arg3);
        void Stop(int profilePoint, string format, params object[] args);

        /// <summary>
        /// Takes the same int point as Start and Stop.
        /// </summary>
        bool IsProfileAllowed(int profilePoint);
        #endregion Methods
    }
}
