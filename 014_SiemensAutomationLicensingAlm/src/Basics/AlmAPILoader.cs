using Siemens.Automation.Licensing.Alm;

namespace Siemens.Automation.Basics.Licensing
{
    /// <summary>
    /// Process-wide entry to the licence manager's client API (almapicli64x.dll / almapiclix.dll):
    /// global and session set-up and the one XML exchange call the sessions use. That API does not
    /// exist here; the calls go to its stand-in (stubs/AlmApi), which refuses every request.
    /// </summary>
    internal sealed class AlmAPILoader
    {
        private static readonly AlmAPILoader s_Instance = new AlmAPILoader();

        private AlmAPILoader()
        {
        }

        internal static AlmAPILoader Instance()
        {
            return s_Instance;
        }

        internal ApiErrorCode AlmGlobalInit()
        {
            return AlmNativeApi.AlmGlobalInit();
        }

        internal ApiErrorCode AlmGlobalCleanup()
        {
            return AlmNativeApi.AlmGlobalCleanup();
        }

        internal ApiErrorCode AlmSessionInit(ref uint sessionId)
        {
            return AlmNativeApi.AlmSessionInit(ref sessionId);
        }

        internal ApiErrorCode AlmSessionCleanup(uint sessionId)
        {
            return AlmNativeApi.AlmSessionCleanup(sessionId);
        }

        /// <summary>
        /// Sends one request document (grant, free or search) and returns the API code; the reply
        /// document, if any, is stored in result.
        /// </summary>
        internal ApiErrorCode AlmExec(uint sessionId, string request, ref string result)
        {
            return AlmNativeApi.AlmExec(sessionId, request, ref result);
        }
    }
}
