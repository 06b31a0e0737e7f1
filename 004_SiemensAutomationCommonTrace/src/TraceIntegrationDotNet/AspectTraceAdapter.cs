/*
 * Forwards trace messages for one aspect category to the shared tracer `AspectTracer.Tracer`,
 * passing the category's enum name as the first argument of every call. Each message is sent only
 * if two things hold: the category's current level contains the message level's flag, and the
 * owning `AspectTracer` still allows aspect tracing. `AspectTracer` creates one adapter per
 * category, caches it, and starts its level at `MaxTraceLevel`. `SetAspectTraceLevel` later
 * changes `CurrentTraceLevel`, clamped to that maximum.
 */
using System;

namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
    /// <summary>
    /// Aspect tracer for a single category. Messages are forwarded to the shared tracer of the integration
    /// when the current trace level of the category allows them and aspect tracing is allowed.
    /// </summary>
    internal sealed class AspectTraceAdapter : IAspectTracer
    {
        /// <summary>
        /// The owning manager is read on every check, so turning its `IsAspectTracingAllowed` off
        /// silences all adapters at once. The messages themselves go through the static
        /// `AspectTracer.Tracer`, not through this instance.
        /// </summary>
        private readonly AspectTracer m_AspectTracer;

        /// <summary>
        /// Computed once in the constructor and passed as the category argument to every tracer
        /// call. `Enum.GetName` yields null for a value that `AspectCategory` does not define.
        /// </summary>
        private readonly string m_CategoryName;

        /// <summary>
        /// Plain unsynchronized field. `AspectTracer` stores the clamped level here, so it never
        /// exceeds `MaxTraceLevel` when set through `SetAspectTraceLevel`.
        /// </summary>
        private TraceFilterLevel m_CurrentTraceLevel;
        internal TraceFilterLevel CurrentTraceLevel
        {
            get { return m_CurrentTraceLevel; }
            set { m_CurrentTraceLevel = value; }
        }

        internal AspectTraceAdapter(AspectTracer tracer, AspectCategory category)
        {
            m_AspectTracer = tracer;
            m_CategoryName = Enum.GetName(typeof(AspectCategory), category);
        }

        #region | IAspectTracer interface |

        public bool IsDebugAllowed
        {
            get
            {
                // The level is tested as a bit set: Debug passes only when every bit of
                // `TraceFilterLevel.Debug` is present in the current level, and the global switch
                // must also be on. Both conditions are evaluated again on each call, so changes
                // take effect without recreating the adapter.
                return (((m_CurrentTraceLevel & TraceFilterLevel.Debug) == TraceFilterLevel.Debug) && m_AspectTracer.IsAspectTracingAllowed);
            }
        }

        public bool IsInfoAllowed
        {
            get
            {
                return (((m_CurrentTraceLevel & TraceFilterLevel.Info) == TraceFilterLevel.Info) && m_AspectTracer.IsAspectTracingAllowed);
            }
        }

        public bool IsWarningAllowed
        {
            get
            {
                return (((m_CurrentTraceLevel & TraceFilterLevel.Warning) == TraceFilterLevel.Warning) && m_AspectTracer.IsAspectTracingAllowed);
            }
        }

        public bool IsErrorAllowed
        {
            get
            {
                return (((m_CurrentTraceLevel & TraceFilterLevel.Error) == TraceFilterLevel.Error) && m_AspectTracer.IsAspectTracingAllowed);
            }
        }

        public void Warning(string message)
        {
            // The guard keeps suppressed messages away from the shared tracer entirely; any
            // filtering that tracer does on its own comes after this check.
            if (IsWarningAllowed)
            {
                AspectTracer.Tracer.Warning(m_CategoryName, message);
            }
        }

        public void Warning(string format, object arg1)
        {
            if (IsWarningAllowed)
            {
                // The fixed-arity overloads let callers avoid allocating a params array for one to
                // three arguments; the arguments go to the matching tracer overload unchanged.
                AspectTracer.Tracer.Warning(m_CategoryName, format, arg1);
            }
        }

        public void Warning(string format, object arg1, object arg2)
        {
            if (IsWarningAllowed)
            {
                AspectTracer.Tracer.Warning(m_CategoryName, format, arg1, arg2);
            }
        }

        public void Warning(string format, object arg1, object arg2, object arg3)
        {
            if (IsWarningAllowed)
            {
                AspectTracer.Tracer.Warning(m_CategoryName, format, arg1, arg2, arg3);
            }
        }

        public void Warning(string format, params object[] args)
        {
            if (IsWarningAllowed)
            {
                // The args array is handed on as is, so formatting of the placeholders happens in
                // the shared tracer, not here.
                AspectTracer.Tracer.Warning(m_CategoryName, format, args);
            }
        }

        public void Error(string message)
        {
            // Error messages pass the same two-part check as the other levels, so with aspect
            // tracing switched off even errors are dropped.
            if (IsErrorAllowed)
            {
                AspectTracer.Tracer.Error(m_CategoryName, message);
            }
        }

        public void Error(string format, object arg1)
        {
            if (IsErrorAllowed)
            {
                AspectTracer.Tracer.Error(m_CategoryName, format, arg1);
            }
        }

        public void Error(string format, object arg1, object arg2)
        {
            if (IsErrorAllowed)
            {
                AspectTracer.Tracer.Error(m_CategoryName, format, arg1, arg2);
            }
        }

        public void Error(string format, object arg1, object arg2, object arg3)
        {
            if (IsErrorAllowed)
            {
                AspectTracer.Tracer.Error(m_CategoryName, format, arg1, arg2, arg3);
            }
        }

        public void Error(string format, params object[] args)
        {
            if (IsErrorAllowed)
            {
                AspectTracer.Tracer.Error(m_CategoryName, format, args);
            }
        }

        public void Info(string message)
        {
            if (IsInfoAllowed)
            {
                AspectTracer.Tracer.Info(m_CategoryName, message);
            }
        }

        public void Info(string format, object arg1)
        {
            if (IsInfoAllowed)
            {
                AspectTracer.Tracer.Info(m_CategoryName, format, arg1);
            }
        }

        public void Info(string format, object arg1, object arg2)
        {
            if (IsInfoAllowed)
            {
                AspectTracer.Tracer.Info(m_CategoryName, format, arg1, arg2);
            }
        }

        public void Info(string format, object arg1, object arg2, object arg3)
        {
            if (IsInfoAllowed)
            {
                AspectTracer.Tracer.Info(m_CategoryName, format, arg1, arg2, arg3);
            }
        }

        public void Info(string format, params object[] args)
        {
            if (IsInfoAllowed)
            {
                AspectTracer.Tracer.Info(m_CategoryName, format, args);
            }
        }

        public void Debug(string message)
        {
            // Debug output is the level most often filtered out, so this check usually returns
            // before any argument is touched.
            if (IsDebugAllowed)
            {
                AspectTracer.Tracer.Debug(m_CategoryName, message);
            }
        }

        public void Debug(string format, object arg1)
        {
            if (IsDebugAllowed)
            {
                AspectTracer.Tracer.Debug(m_CategoryName, format, arg1);
            }
        }

        public void Debug(string format, object arg1, object arg2)
        {
            if (IsDebugAllowed)
            {
                AspectTracer.Tracer.Debug(m_CategoryName, format, arg1, arg2);
            }
        }

        public void Debug(string format, object arg1, object arg2, object arg3)
        {
            if (IsDebugAllowed)
            {
                AspectTracer.Tracer.Debug(m_CategoryName, format, arg1, arg2, arg3);
            }
        }

        public void Debug(string format, params object[] args)
        {
            if (IsDebugAllowed)
            {
                AspectTracer.Tracer.Debug(m_CategoryName, format, args);
            }
        }

        #endregion
    }
}
