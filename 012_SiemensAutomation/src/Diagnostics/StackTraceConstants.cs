/*
 * Defines fixed string keys for storing an exception and its stack frames as XML or in shared
 * memory, plus the default shared memory name. Every key from Exception through Signature has a
 * value equal to its own field name, so code that writes and reads a layout through these
 * constants uses matching names.
 */
using System;
using System.Collections.Generic;

namespace Siemens.Automation.Diagnostics
{
    /// <summary>
    /// Contains well-defined keys that are used to represent a serialized<see cref="System.Diagnostics.StackTrace"/>
    /// that can be saved as XML or written into shared memory.
    /// </summary>
    public static class StackTraceConstants
    {
        /// <summary>
        /// Name of the shared memory used for diagnostic purposes.
        /// </summary>
        public const string SharedMemoryDefaultName = @"Local\Siemens.Automation.Diagnostics.2006.StackTrace";
        public const String Exception = "Exception";
        public const String ThreadId = "ThreadId";
        public const String ThreadName = "ThreadName";
        public const String AppDomain = "AppDomain";
        public const String Type = "Type";
        public const String MethodName = "MethodName";
        public const String HelpLink = "HelpLink";
        public const String Message = "Message";
        public const String Source = "Source";
        public const String StackTrace = "StackTrace";
        public const String Stack = "Stack";
        public const String Frame = "Frame";
        public const String InnerException = "InnerException";
        /// <summary>
        /// From here the keys cover per-frame details: IL and native offsets, metadata tokens, and
        /// source file, line and column.
        /// </summary>
        public const String ILOffset = "ILOffset";
        public const String NativeOffset = "NativeOffset";
        public const String MethodToken = "MethodToken";
        public const String ClassToken = "ClassToken";
        public const String ModuleToken = "ModuleToken";
        public const String FileName = "FileName";
        public const String LineNumber = "LineNumber";
        public const String ColumnNumber = "ColumnNumber";
        public const String TypeHandle = "TypeHandle";
        public const String AssemblyName = "AssemblyName";
        public const String AssemblyLocation = "AssemblyLocation";
        public const String Class = "Class";
        public const String Module = "Module";
        public const String Signature = "Signature";
        /// <summary>
        /// Read as XPath, the leading "//" matches the key's elements anywhere in the document,
        /// giving "//Exception". The stack variant is built from Stack, not StackTrace.
        /// </summary>
        public const String GetRootElementException = "//" + Exception;
        public const String GetRootElementStackTrace = "//" + Stack;
    }
}
