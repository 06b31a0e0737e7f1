using System;

namespace Siemens.Automation.Multiuser.Communication.Common
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Marks a caught exception as deliberately swallowed. The reason only documents the
        /// decision at the call site; nothing is logged or rethrown.
        /// </summary>
        public static void Ignore(this Exception exception, string reason = null)
        {
        }
    }
}
