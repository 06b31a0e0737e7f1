/*
 * Sets service recovery through sc failure: the service restarts after a failure after the given
 * delay, and the failure count resets after the given period. For example, a reset of 1 day and a
 * delay of 30 s become reset= 86400 actions= restart/30000, and fractional parts are truncated.
 */
namespace Siemens.Automation.Portal.Server.Interactive.Installation
{
    using System;

    internal class SetServiceRecoveryAction : ExternalAction
    {
        public SetServiceRecoveryAction(IFeedback feedback, string serviceName, TimeSpan resetAfter, TimeSpan restartDelay) :
            this(feedback, serviceName, (int)resetAfter.TotalSeconds, (int)restartDelay.TotalMilliseconds)
        {
        }

        private SetServiceRecoveryAction(IFeedback feedback, string serviceName, int resetSeconds, int restartDelayMilliseconds)
            : base(feedback, "sc", string.Format("failure \"{0}\" reset= {1} actions= restart/{2}", serviceName, resetSeconds, restartDelayMilliseconds), string.Empty, true)
        {
        }
    }
}
