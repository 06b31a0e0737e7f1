namespace Siemens.Automation.CommonTrace.Global
{
    using Siemens.Automation.ComponentContracts;

    //--------------------------------------------------------------------------------

    /// <summary>
    /// The LoggerMockup service implements the EventLogger proxy interface and will be instantiated in case the real event log wrapper cannot be instantiated.
    /// All calls to the instance methods will be dropped silently so that the application can continue its work.
    /// </summary>
    [InternalUse]
    public class LoggerMockup : ILogger
    {
        /// <summary>
        /// The constructor is private so that Create is the only way to obtain an instance.
        /// </summary>
        private LoggerMockup()
        {
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// Has to be used to retrieve an instance of LoggerMockup.
        /// </summary>
        public static ILogger Create()
        {
            // A new instance is returned on every call; the type holds no state, so instances are
            // interchangeable.
            return new LoggerMockup();
        }

        /// <summary>
        /// Every Emit overload discards its arguments, including args, so no formatting is done and
        /// a malformed formatMessage never throws here.
        /// </summary>
        public void EmitError(int eventID, short category, string traceCategory, string sourceMethod, string formatMessage, params object[] args)
        {
            //does nothing
        }

        public void EmitWarning(int eventID, short category, string traceCategory, string sourceMethod, string formatMessage, params object[] args)
        {
            //does nothing
        }

        public void EmitInformation(int eventID, short category, string traceCategory, string sourceMethod, string formatMessage, params object[] args)
        {
            //does nothing
        }

        /// <summary>
        /// The overloads without eventID and category are dropped the same way as the full ones.
        /// </summary>
        public void EmitError(string traceCategory, string sourceMethod, string formatMessage, params object[] args)
        {
            //does nothing
        }

        public void EmitWarning(string traceCategory, string sourceMethod, string formatMessage, params object[] args)
        {
            //does nothing
        }

        public void EmitInformation(string traceCategory, string sourceMethod, string formatMessage, params object[] args)
        {
            //does nothing
        }
    }
}
