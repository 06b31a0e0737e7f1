// Stand-in for the licence manager's native client API (almapicli64x.dll / almapiclix.dll under the
// shared "SWS" folder), which does not exist here. It is compiled into Siemens.Automation.Licensing.Alm
// (folder 014) and reached only through AlmAPILoader. It ALWAYS refuses: no licence service can be
// reached, so no session opens and no request (grant, free, search, master key) gets a reply. No key,
// setting, environment variable or date changes that.
using Siemens.Automation.Licensing.Alm;

namespace Siemens.Automation.Basics.Licensing
{
    internal static class AlmNativeApi
    {
        internal static ApiErrorCode AlmGlobalInit()
        {
            return ApiErrorCode.ALME_API_COULDNOT_CONNECT;
        }

        internal static ApiErrorCode AlmGlobalCleanup()
        {
            return ApiErrorCode.ALME_OK;
        }

        internal static ApiErrorCode AlmSessionInit(ref uint sessionId)
        {
            sessionId = 0;
            return ApiErrorCode.ALME_API_COULDNOT_CONNECT;
        }

        internal static ApiErrorCode AlmSessionCleanup(uint sessionId)
        {
            return ApiErrorCode.ALME_API_SESSIONID_UNKNOWN;
        }

        internal static ApiErrorCode AlmExec(uint sessionId, string request, ref string result)
        {
            result = null;
            return ApiErrorCode.ALME_API_COULDNOT_CONNECT;
        }
    }
}
