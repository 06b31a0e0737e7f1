using System;
using System.Collections.Generic;
using System.Threading;

using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
    /// <summary>Singleton class that provides trace management and creation of tracers for the entire application domain</summary>
    /// <remarks>
    /// Documentations says that static initialization of class and singleton pattern are equal w.r.t. thread safety in .NET
    /// assumption here is that aspect tracing will not be switched very frequently in an application
    /// </remarks>
    [InternalUse]
    public sealed class AspectTracer : IAspectTraceManager
    {
        /// <summary>Helper property for shorter access to the traceing interface of the base integration</summary>
        internal static ITrace Tracer { get; } = TraceManager.Instance.CreateTracer("Siemens.Automation.TraceIntegrationDotNet");

        /// <summary>
        /// Lazily created singleton instance
        /// </summary>
        private static readonly Lazy<AspectTracer> s_Instance = new Lazy<AspectTracer>(() => { return new AspectTracer(); }, LazyThreadSafetyMode.ExecutionAndPublication);

        /// <summary>
        /// To access the singleton instance of this class.
        /// </summary>
        public static AspectTracer Instance { get { return s_Instance.Value; } }

        /// <summary>
        /// Holds one adapter per category so level changes persist across calls; access is guarded
        /// by locking on this dictionary.
        /// </summary>
        private readonly Dictionary<AspectCategory, AspectTraceAdapter> m_Tracers;

        private AspectTracer()
        {
            // Aspect tracing starts enabled; categories are then limited only by their levels.
            IsAspectTracingAllowed = true;
            // Initial capacity of 5 is only a sizing hint; more categories grow the dictionary as
            // usual.
            m_Tracers = new Dictionary<AspectCategory, AspectTraceAdapter>(5);

            // Determine the max trace level possible so that all tracers can be set to that level as default 
            MaxTraceLevel = TraceFilterLevel.Off;

            // The checks run from most to least detailed, so the first allowed level wins; if none
            // is allowed the maximum stays Off.
            if (Tracer.IsDebugAllowed)
            {
                MaxTraceLevel = TraceFilterLevel.Debug;
            }
            else if (Tracer.IsInfoAllowed)
            {
                MaxTraceLevel = TraceFilterLevel.Info;
            }
            else if (Tracer.IsWarningAllowed)
            {
                MaxTraceLevel = TraceFilterLevel.Warning;
            }
            else if (Tracer.IsErrorAllowed)
            {
                MaxTraceLevel = TraceFilterLevel.Error;
            }
        }

        #region | IAspectTraceManager members |

        /// <summary>Returns an aspect tracer instance for a category. The message should be sent on this instance using IAspectTracer interface</summary>
        /// <param name="category">Category that will be used to identify the aspect tracer</param>
        /// <returns>Trace interface to spit out aspect trace messages. Always returns a valid instance</returns>
        /// <remarks>Caches the <see cref="AspectTraceAdapter"/> instance for each category</remarks>
        public IAspectTracer GetAspectTracer(AspectCategory category)
        {
            // Never null: an unknown category gets a new adapter at the maximum level.
            return GetAspectTracerInternal(category);
        }

        /// <summary>Returns the current trace level for the given category</summary>
        /// <param name="category">Category that will be used to identify the aspect tracer</param>
        /// <returns>Current trace level for the given category</returns>
        public TraceFilterLevel GetAspectTraceLevel(AspectCategory category)
        {
            // Asking for the level of an unseen category creates and caches its adapter as a side
            // effect.
            return GetAspectTracerInternal(category).CurrentTraceLevel;
        }

        /// <summary>
        /// Set the new trace level for the given category. If aspect tracing is not allowed currently that will not get raised.
        /// Always return the actual set value. 
        /// </summary>
        /// <param name="category">Category that will be used to identify the aspect tracer</param>
        /// <param name="newLevel">Set the new level for the given category</param>
        /// <returns>Actually set level for the given category</returns>
        /// <remarks>If <paramref name="newLevel"/> is not allowed to be set it is silently remapped</remarks>
        public TraceFilterLevel SetAspectTraceLevel(AspectCategory category, TraceFilterLevel newLevel)
        {
            // Levels are compared by numeric enum value, so a request above what the shared tracer
            // allows is lowered to MaxTraceLevel instead of rejected.
            if (newLevel > MaxTraceLevel)
            {
                newLevel = MaxTraceLevel;
            }

            // The level is stored even while aspect tracing is off; it takes effect when tracing
            // is switched on again.
            GetAspectTracerInternal(category).CurrentTraceLevel = newLevel;

            // Callers should use this return value, since it may differ from the requested level.
            return newLevel;
        }

        public event TraceEventHandler AspectTraceMessage
        {
            add
            {
                // The cast throws InvalidCastException if the shared tracer does not implement
                // ITraceObserver.
                ITraceObserver observer = (ITraceObserver)Tracer;

                // One handler is attached to all four message kinds, so it sees every level of the
                // shared tracer.
                observer.InformationMessageSent += value;
                observer.WarningMessageSent += value;
                observer.ErrorMessageSent += value;
                observer.DebugMessageSent += value;
            }

            remove
            {
                ITraceObserver observer = (ITraceObserver)Tracer;

                // Removal must match the add exactly, otherwise the handler stays attached to some
                // message kinds.
                observer.InformationMessageSent -= value;
                observer.WarningMessageSent -= value;
                observer.ErrorMessageSent -= value;
                observer.DebugMessageSent -= value;
            }
        }

        /// <summary>Specify if aspect tracing is to be ON. If this is off, the messages from tracer instances will not reach the delegate</summary>
        public bool IsAspectTracingAllowed { get; set; }

        /// <summary>Specify if non-aspect tracing is to be ON. </summary>
        /// <remarks>This member is only to satisfy the interface.</remarks>
        public bool IsNonAspectTracingAllowed { get; set; }

        /// <summary>The highest trace level possible for tracing </summary>
        public TraceFilterLevel MaxTraceLevel { get; }

        #endregion

        // return the internal representation of the given tracer
        private AspectTraceAdapter GetAspectTracerInternal(AspectCategory category)
        {
            // Lookup and insertion share one lock so two threads cannot create different adapters
            // for one category.
            AspectTraceAdapter tracer;

            lock (m_Tracers)
            {
                if (m_Tracers.TryGetValue(category, out tracer))
                {
                    return tracer;
                }
                else
                {
                    // New adapters start at the maximum level, so a category traces everything the
                    // shared tracer allows until it is lowered.
                    tracer = new AspectTraceAdapter(this, category) { CurrentTraceLevel = MaxTraceLevel };

                    m_Tracers[category] = tracer;
                }
            }

            return tracer;
        }
    }
}
