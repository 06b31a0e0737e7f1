/*
 * Starts the access control helper executable that sits next to this assembly and waits until the
 * helper acknowledges its start. A fresh named mutex and a reserved port go to the helper on its
 * command line, together with the name of a cross-process event it is to signal. On
 * acknowledgment, AccessControlProcess takes ownership of the process, mutex, port and output
 * redirection. On timeout, all of them are released and a TimeoutException is thrown.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Threading;
using log4net;
using Siemens.Automation.Portal.Server.Host.Configuration;
using Siemens.Automation.Multiuser.Communication.Common.Binding;
using Siemens.Automation.Multiuser.Communication.Common.Timeout;
using Siemens.Automation.Multiuser.Server.Common.Lifetime;
using System.IO;
using ResourceLimits = Siemens.Automation.Portal.Server.Host.Configuration.ResourceLimits;

namespace Siemens.Automation.Portal.Server.Host.ProcessManagement
{
	internal class AccessControlProcessFactory : IAccessControlProcessFactory
	{
		const string s_AccesscontrolServerExeName = "Siemens.Automation.Multiuser.AccessControl.exe";
		readonly ILog m_Log;
		readonly Siemens.Automation.Portal.Server.Host.Configuration.ServerSettings m_ServerSettings;
		readonly ResourceLimits m_ResourceLimits;
		readonly TimeSpan m_StartTimeout;

		public AccessControlProcessFactory(ILog log, Siemens.Automation.Portal.Server.Host.Configuration.ServerSettings serverSettings, TimeOutConfig timeOutConfig, ResourceLimits resourceLimits)
		{
			m_Log = log;
			m_ServerSettings = serverSettings;
			m_ResourceLimits = resourceLimits;
			m_StartTimeout = TimeSpan.FromMilliseconds(timeOutConfig.ProjectServerStartupTimeOut);
		}

		public IAccessControlProcess CreateAndWait()
		{
			m_Log.InfoFormat($"Access Control server is starting.");
			// The GUID names the cross-process event, so two concurrent starts never share one
			// acknowledgment signal.
			string startRequest = Guid.NewGuid().ToString();

			using (EventWaitHandle accessControlProcessStartWaitEvent = new CrossProcessEvent(startRequest))
			{
				// The Global prefix puts the mutex in the machine-wide namespace. This process
				// holds it until AccessControlProcess.Stop releases it.
				var mutexName = $"Global\\ACCESS_CONTROL_SERVER_{Guid.NewGuid()}";
				var mutex = ThreadSafeMutex.Acquire(mutexName);
				PortAllocation portAllocation = GetPortAllocation();

				if (!mutex.WaitForAcquired(m_StartTimeout))
				{
					throw new TimeoutException($"Mutex [{mutexName}] could not be acquired during {m_StartTimeout}.");
				}


				var arguments = new StringBuilder();
				arguments.Append($" -r {QuoteArgument(m_ServerSettings.RepositoryPath)}");
				arguments.Append($" -p {portAllocation.Port}");
				arguments.Append($" -b {BindingType.NetTcp}");
				arguments.Append($" -a \"{startRequest}\"");
				arguments.Append($" -l \"{mutexName}\"");
				arguments.Append($" -t {m_ServerSettings.PerformanceProfile}");
				if (m_ServerSettings.EnableDebugLog)
				{
					arguments.Append(" -d");
				}

				var process = Start(arguments.ToString());

				var redirectedOutput = new RedirectedOutput(process);

				// The same timeout, read in milliseconds from ProjectServerStartupTimeOut, also
				// bounds the mutex wait above and the stop wait in AccessControlProcess.
				if (!accessControlProcessStartWaitEvent.WaitOne(m_StartTimeout))
				{
					try
					{
						process.Kill();
					}
					catch (InvalidOperationException)
					{
						// The helper has already exited.
					}

					redirectedOutput.Dispose();
					process.Dispose();
					mutex.Dispose();
					portAllocation.Dispose();

					throw new TimeoutException($"Access Control server start acknowledgment was not received during {m_StartTimeout} from Access Control server.");
				}

				m_Log.Debug($"Access Control server start acknowledgment received.");

				return new AccessControlProcess(portAllocation.Port, process, mutex, portAllocation, m_StartTimeout, m_Log, redirectedOutput);
			}
		}

		/// <summary>
		/// Quotes a value so it parses back unchanged. Backslashes stay as they are, except before
		/// a quote, where they are doubled and one more escapes the quote, and at the end, where
		/// they are doubled before the closing quote. Example: C:\a\ becomes "C:\a\\". Null gives
		/// an empty pair of quotes.
		/// </summary>
		private static string QuoteArgument(string value)
		{
			var quoted = new StringBuilder("\"");
			int backslashes = 0;

			foreach (char c in value ?? string.Empty)
			{
				if (c == '\\')
				{
					backslashes++;
					continue;
				}

				quoted.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
				quoted.Append(c);
				backslashes = 0;
			}

			quoted.Append('\\', backslashes * 2);
			quoted.Append('"');
			return quoted.ToString();
		}

		private PortAllocation GetPortAllocation()
		{
			// Each call builds a new range pool that starts one above the server port and holds
			// MaxRunningProjects + 20 entries. With the default limit of 100 and server port 5000,
			// that is ports 5001 to 5120, and the decorator skips any port that is already
			// listened on.
			var portRangePool = new PortRangePool(
				startPort: m_ServerSettings.ServerPortNumber + 1,
				count: m_ResourceLimits.MaxRunningProjects + 20,
				log: m_Log);

			var portPool = new UsageAwarePortPoolDecorator(portRangePool, m_Log);
			return portPool.Allocate();
		}
	    
		private static Process Start(string arguments)
		{
			// Shell execution is off because redirection requires it. Both streams are redirected
			// so RedirectedOutput can read them asynchronously.
			var process = new Process
			{
				StartInfo =
				{
					FileName = GetPathToExe(),
					UseShellExecute = false,
					Arguments = arguments,
					RedirectStandardOutput = true,
					RedirectStandardError = true
				},
				EnableRaisingEvents = true
			};

			if (!process.Start())
			{
				throw new InvalidOperationException($"Failed to start access control server with arguments [{arguments}].");
			}

			return process;
		}

	    private static string GetPathToExe()
	    {
		    var pathToCurrentExe = Assembly.GetExecutingAssembly().Location;

		    var pathToCurrentDir = Path.GetDirectoryName(pathToCurrentExe);
		    if (pathToCurrentDir == null)
		    {
			    throw new InvalidOperationException($"Unable to determine executable path of [{pathToCurrentExe}]");
		    }

		    return Path.Combine(pathToCurrentDir, s_AccesscontrolServerExeName);
	    }
	}
}
