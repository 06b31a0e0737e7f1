using System;
using System.ServiceModel;

namespace Siemens.Automation.Multiuser.Communication.Common.Proxies
{
    /// <summary>
    /// A client proxy that can tell whether its channel may still be used.
    /// </summary>
    public interface IDisposableProxy : IDisposable
    {
        bool IsReusable { get; }
    }

    public static class CommunicationObjectExtensions
    {
        /// <summary>
        /// A channel is usable until it is closing, closed or faulted.
        /// </summary>
        public static bool IsUsable(this ICommunicationObject communicationObject)
        {
            var state = communicationObject.State;
            return state == CommunicationState.Created || state == CommunicationState.Opening || state == CommunicationState.Opened;
        }

        /// <summary>
        /// Closes the channel gracefully where that is possible, else (faulted, or Close fails
        /// because the connection is gone or too slow) aborts it. Never throws.
        /// </summary>
        public static void CloseOrAbort(this ICommunicationObject communicationObject)
        {
            if (communicationObject.State == CommunicationState.Faulted)
            {
                communicationObject.Abort();
                return;
            }

            try
            {
                communicationObject.Close();
            }
            catch (CommunicationException)
            {
                communicationObject.Abort();
            }
            catch (TimeoutException)
            {
                communicationObject.Abort();
            }
        }
    }
}
