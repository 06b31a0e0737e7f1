using Siemens.Automation.ComponentContracts;
using System;
using System.Diagnostics;

namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
    /// <summary>
    /// Provides static methods used for handling exceptions conform to the Siemens.Automation specification.
    /// </summary>
    [InternalUse]
    public static class ExceptionService
    {
        /// <summary>
        /// The default profile. 
        /// </summary>
        public const string DefaultProfile = "";

        internal static ITrace Tracer { get; } = TraceManager.Instance.CreateTracer("Siemens.Automation.TraceIntegrationDotNet");

        /// <overloads>
        /// Handles exceptions occurred in system according to the preset exception handling profile. 
        /// </overloads>
        /// 
        /// <summary>
        /// Handles one exception occurred in system according to the preset exception handling profile. 
        /// </summary>
        /// <remarks>
        /// The methods in <see cref="ExceptionService"/> are used to simplify the handling of caught exceptions in a given context.
        /// Use the <see cref="ExceptionService.ExceptionCaught(Exception)"/> method or <see cref="ExceptionService.ExceptionCaught(Exception,string)"/> method to wrap
        /// the handling of a specific exception. 
        /// </remarks>
        /// <param name="exception">An reference to the exception that is handled. Check for null reference is performed.</param>
        /// <returns>true if the exception should be rethrown, else false.</returns>
        public static bool ExceptionCaught(Exception exception)
        {
            return HandleExceptionImpl(exception, String.Empty, String.Empty);
        }

        /// <overloads>
        /// Handles exceptions occurred in system according to the preset exception handling profile. 
        /// </overloads>
        /// 
        /// <summary>
        /// Handles one exception occurred in system according to a custom exception handling profile. 
        /// </summary>
        /// <remarks>
        /// The methods in <see cref="ExceptionService"/> are used to simplify the handling of caught exceptions in a given context.
        /// Use the <see cref="ExceptionService.ExceptionCaught(Exception)"/> method or <see cref="ExceptionService.ExceptionCaught(Exception,string)"/> method to wrap
        /// the handling of a specific exception. 
        /// </remarks>
        /// <param name="exception">An reference to the exception that was handled. Check for null reference is performed.</param>
        /// <param name="profileName">The profile that will be read to get the custom exception handling information.</param>
        /// <returns>true if the exception should be rethrown, else false.</returns>
        public static bool ExceptionCaught(Exception exception, string profileName)
        {
            return HandleExceptionImpl(exception, profileName, String.Empty);
        }
        
        /// <summary>
        /// Handles one exception occurred in system according to a custom exception handling profile. 
        /// </summary>
        /// <remarks>
        /// The methods in <see cref="ExceptionService"/> are used to simplify the handling of caught exceptions in a given context.
        /// Use the <see cref="ExceptionService.ExceptionCaught(Exception)"/> method or <see cref="ExceptionService.ExceptionCaught(Exception,string)"/> method to wrap
        /// the handling of a specific exception.
        /// </remarks>
        /// <param name="exception">An reference to the exception that was handled. Check for null reference is performed.</param>
        /// <param name="profileName">The profile that will be read to get the custom exception handling information.</param>
        /// <param name="traceCategory">The name of the category which is used for tracing.</param>
        /// <returns>true if the exception should be rethrown, else false.</returns>
        public static bool ExceptionCaught(Exception exception, string profileName, string traceCategory)
        {
            return HandleExceptionImpl(exception, profileName, traceCategory);
        }
        
        static bool HandleExceptionImpl(Exception exception, String profileName, String traceCategory)
        {
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }

            // The rule is looked up before tracing; a null or empty profile name is passed on as
            // given and resolved by the profile manager.
            ExceptionRule rule = GetRule(exception, profileName);

            StackFrame stackFrame = null;
            // Skipping two frames leaves out this method and the public ExceptionCaught overload,
            // so frame 0 is the caller that caught the exception.
            StackTrace stackTrace = new StackTrace(2, true);
            if (stackTrace.FrameCount > 0)
            {
                stackFrame = stackTrace.GetFrame(0);
            }

            if (rule.ShouldBeTraced)
            {
                DoTracing(exception, traceCategory, stackFrame, rule);
            }

            // The return value only reports the rule's decision; the caller must rethrow itself,
            // because nothing here throws the exception again.
            return rule.ShouldBeRethrown;
        }

        static ExceptionRule GetRule(Exception exception, String profileName)
        {
            return ExceptionProfileManager.Instance.FindRule(exception, profileName);
        }

        private static void DoTracing(Exception exception, string traceCategory, StackFrame stackFrame, ExceptionRule rule)
        {
            if (Tracer == null)
            {
                return;
            }

            var assemblyInfo = String.Empty;
            var className = String.Empty;
            var methodName = String.Empty;
            if (stackFrame != null)
            {
                var method = stackFrame.GetMethod();
                // DeclaringType can be null for global methods, leaving assembly and class null
                // instead of empty.
                assemblyInfo = method.DeclaringType?.Assembly.FullName;
                className = method.DeclaringType?.Name;
                methodName = method.Name;
            }

            // The shared tracer is cast to its customization interface so the caught method's
            // assembly and class can be reported instead of this service's own.
            var oldInfo = (ITraceExceptionHandlerCustomization)Tracer;
            
            var oldAssemblyInfo = oldInfo.AssemblyInfo;
            var oldClassName = oldInfo.ClassName;

            // These fields are changed on a tracer shared by every caller and restored afterwards;
            // concurrent calls can see each other's values between the set and the restore.
            oldInfo.AssemblyInfo = assemblyInfo;
            oldInfo.ClassName = className;
            var message = rule.TraceMessage;
            // "{e}" takes only the exception message, while "{E}" takes the full ToString output
            // with type, stack and inner exceptions.
            message = message.Replace("{e}", exception.Message);
            message = message.Replace("{E}", exception.ToString());

            Tracer.Warning(methodName, traceCategory, message);

            // The restore is not in a finally block, so if Warning throws, the tracer keeps the
            // caught method's assembly and class.
            oldInfo.AssemblyInfo = oldAssemblyInfo;
            oldInfo.ClassName = oldClassName;
        }
    }
}
