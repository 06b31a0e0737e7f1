using System;
using System.Collections.Generic;

namespace Siemens.Automation.Diagnostics
{
    #region constants

    /// <summary>
    /// Constants used for creating the stacktrace of the original process.
    /// </summary>
    public static class StackTraceConstants
    {
        /// <summary>
        /// Name of the default stack shared memory.
        /// </summary>
        public const string SharedMemoryDefaultName = @"Local\Siemens.Automation.Diagnostics.2006.StackTrace";

        /// <summary>
        /// Name of the undo stack shared memory.
        /// </summary>
        public const string SharedMemoryUndoStackName = @"Local\Siemens.Automation.Diagnostics.2014.UndoStack";

        /// <summary>
        /// Name of the named values shared memory.
        /// </summary>
        public const string SharedMemoryNamedValueName = @"Local\Siemens.Automation.Diagnostics.2020.NamedValue";

        /// <summary>
        ///  Key to store the status if dump compression has been successfully done. 
        ///  Needed to report the customer about the result.
        /// </summary>
        public const string WerDumpShrinkingSuccessfulKey = @"IsWerCompressionSuccess";

        #region keys for structure

        /// <summary>
        /// Key of the exception.
        /// </summary>
        public const string Exception = "Exception";

        /// <summary>
        /// Key for exception details: id of the thread in which the exception was thrown.
        /// </summary>
        public const string ThreadId = "ThreadId";

        /// <summary>
        /// Key for exception details: name of the thread in which the exception was thrown.
        /// </summary>
        public const string ThreadName = "ThreadName";

        /// <summary>
        /// Key for exception details: name of the appdomain in which the exception was thrown.
        /// </summary>
        public const string AppDomain = "AppDomain";

        /// <summary>
        /// Key for exception details: type of the exception.
        /// </summary>
        public const string Type = "Type";

        /// <summary>
        /// Key for exception details: states if the inner exception is missing in the 
        /// original exception - this is necessary because no inner exception is 
        /// serialized directly.
        /// </summary>
        public const string InnerExceptionMissing = "InnerExceptionMissing";

        /// <summary>
        /// Key for exception details: states if the exception has been created
        /// because an exception should be thrown but none was found in the process - 
        /// in this case the offset calculations are not reliable!
        /// </summary>
        public const string IsExceptionImplicit = "IsExceptionImplicit";

        /// <summary>
        ///  Key for method details: name of the method in which the exception was thrown
        ///  and/or a method the stackshot was taken in.
        /// </summary>
        public const string MethodName = "MethodName";

        /// <summary>
        /// Key for method details: access modifier of the method in which the exception was thrown
        /// and/or a method the stackshot was taken in.
        /// </summary>
        public const string MethodAccess = "MethodAccess";

        /// <summary>
        /// Key for method details: type of the call.
        /// </summary>
        public const string CallType = "CallType";

        /// <summary>
        /// Call type value: normal call.
        /// </summary>
        public const string CallTypeNormal = "Normal";
        /// <summary>
        /// Call type value: call within the same class.
        /// </summary>
        public const string CallTypeIntra = "IntraClass";
        /// <summary>
        /// Call type value: call into a derived class.
        /// </summary>
        public const string CallTypeDerived = "DerivedClass";
        /// <summary>
        /// Call type value: call into a base class.
        /// </summary>
        public const string CallTypeBase = "BaseClass";


        /// <summary>
        /// Key for exception details: "HelpLink".
        /// </summary>
        public const string HelpLink = "HelpLink";

        /// <summary>
        /// Key for exception details: "Message".
        /// </summary>
        public const string Message = "Message";

        /// <summary>
        /// Key for exception details: "Source".
        /// </summary>
        public const string Source = "Source";

        /// <summary>
        /// Key for exception details: "StackTrace".
        /// </summary>
        public const string StackTrace = "StackTrace";

        /// <summary>
        /// Key for stack details: "Stack".
        /// </summary>
        public const string Stack = "Stack";

        /// <summary>
        /// Key for stack details: "Frame".
        /// </summary>
        public const string Frame = "Frame";

        /// <summary>
        /// Key for inner exceptions: "InnerException".
        /// </summary>
        public const string InnerException = "InnerException";
        /// <summary>
        /// Key for AggregationException: "AggregateException".
        /// </summary>
        public const string AggregationException = "AggregateException";


        /// <summary>
        /// Key for frame details: "ILOffset".
        /// </summary>
        public const string ILOffset = "ILOffset";

        /// <summary>
        /// Key for frame details: "NativeOffset".
        /// </summary>
        public const string NativeOffset = "NativeOffset";

        /// <summary>
        /// Key for frame details: "MethodToken".
        /// </summary>
        public const string MethodToken = "MethodToken";

        /// <summary>
        /// Key for frame details: "ClassToken".
        /// </summary>
        public const string ClassToken = "ClassToken";

        /// <summary>
        /// Key for frame details: "ModuleToken".
        /// </summary>
        public const string ModuleToken = "ModuleToken";

        /// <summary>
        /// Key for frame details: "FileName".
        /// </summary>
        public const string FileName = "FileName";

        /// <summary>
        /// Key for frame details: "LineNumber".
        /// </summary>
        public const string LineNumber = "LineNumber";

        /// <summary>
        /// Key for frame details: "ColumnNumber".
        /// </summary>
        public const string ColumnNumber = "ColumnNumber";

        /// <summary>
        /// Key for type details: "TypeHandle".
        /// </summary>
        public const string TypeHandle = "TypeHandle";

        /// <summary>
        /// Key for type details: "AssemblyName".
        /// </summary>
        public const string AssemblyName = "AssemblyName";

        /// <summary>
        /// Key for type details: "AssemblyLocation".
        /// </summary>
        public const string AssemblyLocation = "AssemblyLocation";

        /// <summary>
        /// Key for type details: "Class".
        /// </summary>
        public const string Class = "Class";

        /// <summary>
        /// Key for type details: "Module".
        /// </summary>
        public const string Module = "Module";

        /// <summary>
        /// Key for method details: "Signature".
        /// </summary>
        public const string Signature = "Signature";

        #endregion keys for structure

        #region xpaths for stacks

        /// <summary>
        /// Xpath helper to get exception root element.
        /// </summary>
        public const string GetRootElementException = @"//" + Exception;
        /// <summary>
        /// Xpath helper to get stacktrace root element.
        /// </summary>
        public const string GetRootElementStackTrace = @"//" + Stack;

        #endregion xpaths for stacks
    }
    #endregion constants
}
