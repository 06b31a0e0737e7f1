namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
	using System;
	using Siemens.Automation.ComponentContracts;
	
	/// <summary>
	/// This class is a mockup implementation of the tracer object.
	/// The reason for such a mockup implementation is to enable developers
	/// to use trace calls in components that should work independent of the 
	/// presence of a Common Trace installation.
	/// </summary>
    [InternalUse]
	public class TracerMockup : ITrace, ITraceObserver, IComponentTrace, ITraceExceptionHandlerCustomization
	{
		#region ITrace Members

		/// <summary>
		/// The mockup silently drops subscriptions, so observers attached to it are never called.
		/// </summary>
		event TraceEventHandler ITraceObserver.ErrorMessageSent
		{
			// Adding a handler here has no effect and keeps no reference to it.
			add
			{
				// Mockup-Implementation, no implementation 
			}
			// Removing is likewise a no-op, so unbalanced add/remove calls cannot fail.
			remove
			{
				// Mockup-Implementation, no implementation 
			}
		}

		event TraceEventHandler ITraceObserver.WarningMessageSent
		{
			add
			{
				// Mockup-Implementation, no implementation 
			}
			remove
			{
				// Mockup-Implementation, no implementation 
			}
		}

		event TraceEventHandler ITraceObserver.InformationMessageSent
		{
			add
			{
				// Mockup-Implementation, no implementation 
			}
			remove
			{
				// Mockup-Implementation, no implementation 
			}
		}

		event TraceEventHandler ITraceObserver.DebugMessageSent
		{
			add
			{
				// Mockup-Implementation, no implementation 
			}
			remove
			{
				// Mockup-Implementation, no implementation 
			}
		}

		/// <summary>
		/// The Tracer object is default disallowed to trace in any trace level.
		/// </summary>
		public bool IsErrorAllowed
		{
			get
			{
				// All Is...Allowed properties return false, so callers that check them first skip
				// building their messages entirely.
				return false;
			}
		}

		/// <summary>
		/// The Tracer object is default disallowed to trace in any trace level.
		/// </summary>
		public bool IsWarningAllowed
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// The Tracer object is default disallowed to trace in any trace level.
		/// </summary>
		public bool IsInfoAllowed
		{
			get
			{
				return false;
			}
		}
		
		/// <summary>
		/// The Tracer object is default disallowed to trace in any trace level.
		/// </summary>
		public bool IsDebugAllowed
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Does nothing. This mockup Tracer object is default disallowed to trace in any trace level.
		/// </summary>
		/// <param name="sourceMethod">Name of the originating method which sends this trace message.</param>
		/// <param name="message">Message to trace.</param>
		public void Error(string sourceMethod, string message)
		{
			// Do nothing
		}

		/// <summary>
		/// Does nothing. This mockup Tracer object is default disallowed to trace in any trace level.
		/// </summary>
		/// <param name="sourceMethod">Name of the originating method which sends this trace message.</param>
		/// <param name="format">Format string.</param>
		/// <param name="arg1">The first object to format.</param>
		public void Error(string sourceMethod, string format, object arg1)
		{
			// Do nothing
		}
		
		/// <summary>
		/// Does nothing. This mockup Tracer object is default disallowed to trace in any trace level.
		/// </summary>
		/// <param name="sourceMethod">Name of the originating method which sends this trace message.</param>
		/// <param name="format">Format string.</param>
		/// <param name="arg1">The first object to format.</param>
		/// <param name="arg2">The second object to format.</param>
		public void Error(string sourceMethod, string format, object arg1, object arg2)
		{
			// Do nothing
		}

		/// <summary>
		/// Does nothing. This mockup Tracer object is default disallowed to trace in any trace level.
		/// </summary>
		/// <param name="sourceMethod">Name of the originating method which sends this trace message.</param>
		/// <param name="format">Format string.</param>
		/// <param name="arg1">The first object to format.</param>
		/// <param name="arg2">The second object to format.</param>
		/// <param name="arg3">The third object to format.</param>
		public void Error(string sourceMethod, string format, object arg1, object arg2, object arg3)
		{
			// Do nothing
		}

		/// <summary>
		/// Does nothing. This mockup Tracer object is default disallowed to trace in any trace level.
		/// </summary>
		/// <param name="sourceMethod">Name of the originating method which sends this trace message.</param>
		/// <param name="format">Format string.</param>
		/// <param name="args">An array of objects to format. Can be empty but not null.</param>
		public void Error(string sourceMethod,string format, params object[] args)
		{
			// Do nothing
		}

		/// <summary>
		/// Does nothing. This mockup Tracer object is default disallowed to trace in any trace level.
		/// </summary>
		/// <param name="sourceMethod">Name of the originating method which sends this trace message.</param>
		/// <param name="message">Message to trace.</param>
		public void Warning(string sourceMethod,string message)
		{
			// Do nothing
		}

		/// <summary>
		/// Does nothing. This mockup Tracer object is default disallowed to trace in any trace level.
		/// </summary>
		/// <param name="sourceMethod">Name of the originating method which sends this trace message.</param>
		/// <param name="format">Format string.</param>
		/// <param name="arg1">The first object to format.</param>
		public void Warning(string sourceMethod, string format, object arg1)
		{
			// Do nothing
		}
		
		/// <summary>
		/// Does nothing. This mockup Tracer object is default disallowed to trace in any trace level.
		/// </summary>
		/// <param name="sourceMethod">Name of the originating method which sends this trace message.</param>
		/// <param name="format">Format string.</param>
		/// <param name="arg1">The first object to format.</param>
		/// <param name="arg2">The second object to format.</param>
		public void Warning(string sourceMethod, string format, object arg1, object arg2)
		{
			// Do nothing
		}

		/// <summary>
		/// Does nothing. This mockup Tracer object is default disallowed to trace in any trace level.
		/// </summary>
		/// <param name="sourceMethod">Name of the originating method which sends this trace message.</param>
		/// <param name="format">Format string.</param>
		/// <param name="arg1">The first object to format.</param>
		/// <param name="arg2">The second object to format.</param>
		/// <param name="arg3">The third object to format.</param>
		public void Warning(string sourceMethod, string format, object arg1, object arg2, object arg3)
		{
			// Do nothing
		}

		/// <summary>
		/// Does nothing. This mockup Tracer object is default disallowed to trace in any trace level.
		/// </summary>
		/// <param name="sourceMethod">Name of the originating method which sends this trace message.</param>
		/// <param name="format">Format string.</param>
		/// <param name="args">An array of objects to format. Can be empty but not null.</param>
		public void Warning(string sourceMethod,string format, params object[] args)
		{
			// Do nothing
		}

		/// <summary>
		/// Does nothing. This mockup Tracer object is default disallowed to trace in any trace level.
		/// </summary>
		/// <param name="sourceMethod">Name of the originating method which sends this trace message.</param>
		/// <param name="message">Message to trace.</param>
		public void Info(string sourceMethod,string message)
		{
			// Do nothing
		}

		/// <summary>
		/// Does nothing. This mockup Tracer object is default disallowed to trace in any trace level.
		/// </summary>
		/// <param name="sourceMethod">Name of the originating method which sends this trace message.</param>
		/// <param name="format">Format string.</param>
		/// <param name="arg1">The first object to format.</param>
		public void Info(string sourceMethod, string format, object arg1)
		{
			// Do nothing
		}
		
		/// <summary>
		/// Does nothing. This mockup Tracer object is default disallowed to trace in any trace level.
		/// </summary>
		/// <param name="sourceMethod">Name of the originating method which sends this trace message.</param>
		/// <param name="format">Format string.</param>
		/// <param name="arg1">The first object to format.</param>
		/// <param name="arg2">The second object to format.</param>
		public void Info(string sourceMethod, string format, object arg1, object arg2)
		{
			// Do nothing
		}

		/// <summary>
		/// Does nothing. This mockup Tracer object is default disallowed to trace in any trace level.
		/// </summary>
		/// <param name="sourceMethod">Name of the originating method which sends this trace message.</param>
		/// <param name="format">Format string.</param>
		/// <param name="arg1">The first object to format.</param>
		/// <param name="arg2">The second object to format.</param>
		/// <param name="arg3">The third object to format.</param>
		public void Info(string sourceMethod, string format, object arg1, object arg2, object arg3)
		{
			// Do nothing
		}

		/// <summary>
		/// Does nothing. This mockup Tracer object is default disallowed to trace in any trace level.
		/// </summary>
		/// <param name="sourceMethod">Name of the originating method which sends this trace message.</param>
		/// <param name="format">Format string.</param>
		/// <param name="args">An array of objects to format. Can be empty but not null.</param>
		public void Info(string sourceMethod,string format, params object[] args)
		{
			// Do nothing
		}

		/// <summary>
		/// Does nothing. This mockup Tracer object is default disallowed to trace in any trace level.
		/// </summary>
		/// <param name="sourceMethod">Name of the originating method which sends this trace message.</param>
		/// <param name="message">Message to trace.</param>
		public void Debug(string sourceMethod,string message)
		{
			// Do nothing
		}

		/// <summary>
		/// Does nothing. This mockup Tracer object is default disallowed to trace in any trace level.
		/// </summary>
		/// <param name="sourceMethod">Name of the originating method which sends this trace message.</param>
		/// <param name="format">Format string.</param>
		/// <param name="arg1">The first object to format.</param>
		public void Debug(string sourceMethod, string format, object arg1)
		{
			// Do nothing
		}
		
		/// <summary>
		/// Does nothing. This mockup Tracer object is default disallowed to trace in any trace level.
		/// </summary>
		/// <param name="sourceMethod">Name of the originating method which sends this trace message.</param>
		/// <param name="format">Format string.</param>
		/// <param name="arg1">The first object to format.</param>
		/// <param name="arg2">The second object to format.</param>
		public void Debug(string sourceMethod, string format, object arg1, object arg2)
		{
			// Do nothing
		}

		/// <summary>
		/// Does nothing. This mockup Tracer object is default disallowed to trace in any trace level.
		/// </summary>
		/// <param name="sourceMethod">Name of the originating method which sends this trace message.</param>
		/// <param name="format">Format string.</param>
		/// <param name="arg1">The first object to format.</param>
		/// <param name="arg2">The second object to format.</param>
		/// <param name="arg3">The third object to format.</param>
		public void Debug(string sourceMethod, string format, object arg1, object arg2, object arg3)
		{
			// Do nothing
		}

		/// <summary>
		/// Does nothing. This mockup Tracer object is default disallowed to trace in any trace level.
		/// </summary>
		/// <param name="sourceMethod">Name of the originating method which sends this trace message.</param>
		/// <param name="format">Format string.</param>
		/// <param name="args">An array of objects to format. Can be empty but not null.</param>
		public void Debug(string sourceMethod,string format, params object[] args)
		{
			// Do nothing
		}

		#endregion

		#region IComponentTrace Members

		/// <summary>
		/// The hierarchy name is ignored. Each call returns a new, stateless mockup, so the same
		/// silent behavior applies to every class.
		/// </summary>
		ITrace IComponentTrace.GetTracerForClass(HierarchyName hierarchyName)
		{
			// A new instance is returned rather than this one, but since the mockup holds no state
			// the result behaves identically.
			return new TracerMockup();
		}

		/// <summary>
		/// The Tracer object is default disallowed to trace in any trace level.
		/// </summary>
		/// <param name="traceLevel">Bit pattern of trace level to check. Should be one of the <see cref="TraceLevel"/> enumeration.</param>
		/// <returns>
		/// <c>True</c> if the trace level is allowed; otherwise returns <c>false</c>.
		/// </returns>
		bool IComponentTrace.IsTraceAllowed(int traceLevel)
		{
			// Every trace level is refused, whatever value is passed.
			return false;
		}
		

		/// <summary>
		/// The name of the assembly in which the component is defined.
		/// </summary>
		string IComponentTrace.AssemblyName
		{
            get 
            { 
               // A fixed name is returned so that code reading AssemblyName always gets a non-null
               // string.
               return "Siemens.Automation.CommonTrace.IntegrationDotNet";
            }
		}

		/// <summary>
		/// The name of the component.
		/// </summary>
		string IComponentTrace.ComponentName
		{
            get
            {
                // A fixed component name is returned for the same reason: callers never get null
                // from the mockup.
                return "Siemens.Automation.CommonTrace.IntegrationDotNet.TraceMockup";
            }
		}

		/// <summary>
		/// This discards all output, so even a caller that skips the IsTraceAllowed check writes
		/// nothing.
		/// </summary>
		void IComponentTrace.PerformTracing(
			String className,
			String sourceMethod,
			int traceLevel,
			long traceTime,
			String format, 
			params object[] args)
		{
			// Do nothing
		}

		/// <summary>
		/// Mock-Implementation, no functionality necessary
		/// </summary>
		String ITraceExceptionHandlerCustomization.AssemblyInfo
		{
			get
			{
				// Unlike the real tracer, the mockup returns null here, so callers must handle a
				// null assembly info.
				return null;
			}
			// Assigned values are discarded; a later get still returns null.
			set
			{
				// Do nothing!
			}
		}

		/// <summary>
		/// Mock-Implementation, no functionality necessary
		/// </summary>
		String ITraceExceptionHandlerCustomization.ClassName
		{
			get
			{
				// The mockup returns null for the class name too, and assignments below are
				// discarded.
				return null;
			}
			set
			{
				// Do nothing!
			}
		}

		#endregion
	}
}
