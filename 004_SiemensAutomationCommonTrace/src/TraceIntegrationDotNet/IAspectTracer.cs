/*
 * Tracer for one aspect, with a read-only allowed flag per level. Error, Warning, Info and Debug
 * each have overloads taking a plain message, a format with one to three fixed arguments, or a
 * params array.
 */
namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
    using Siemens.Automation.ComponentContracts;

    [InternalUse]
    public interface IAspectTracer
    {
        #region read-only
        /// <summary>
        /// The methods receive arguments already evaluated, so checking a flag first is the way to
        /// skip building costly ones.
        /// </summary>
        bool IsDebugAllowed { get; }
        bool IsInfoAllowed { get; }
        bool IsWarningAllowed { get; }
        bool IsErrorAllowed { get; }
        #endregion read-only

        #region methods

        #region Error
        void Error(string message);
        void Error(string format, object arg1);
        void Error(string format, object arg1, object arg2);
        void Error(string format, object arg1, object arg2, object arg3);
        /// <summary>
        /// Calls with up to three arguments bind to the fixed-arity overloads, so the compiler
        /// builds a params array only for four or more.
        /// </summary>
        void Error(string format, params object[] args);
        #endregion Error

        #region Warning
        void Warning(string message);
        void Warning(string format, object arg1);
        void Warning(string format, object arg1, object arg2);
        void Warning(string format, object arg1, object arg2, object arg3);
        void Warning(string format, params object[] args);
        #endregion Warning

        #region Info
        void Info(string message);
        void Info(string format, object arg1);
        void Info(string format, object arg1, object arg2);
        void Info(string format, object arg1, object arg2, object arg3);
        void Info(string format, params object[] args);
        #endregion
        
        #region Debug
        void Debug(string message);
        void Debug(string format, object arg1);
        void Debug(string format, object arg1, object arg2);
        void Debug(string format, object arg1, object arg2, object arg3);
        void Debug(string format, params object[] args);
        #endregion  

        #endregion methods
    }
}
