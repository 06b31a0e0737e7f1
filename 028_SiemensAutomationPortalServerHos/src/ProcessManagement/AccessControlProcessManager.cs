/*
 * Keeps at most one access control helper per manager. StartProcess creates the helper on its
 * first call and returns the same port after that. StopProcess stops and disposes the helper and
 * clears the field, so a later start launches a new one. Disposing the manager stops the helper.
 */
using System;

namespace Siemens.Automation.Portal.Server.Host.ProcessManagement
{
	internal class AccessControlProcessManager : IAccessControlProcessManager, IDisposable
	{
		readonly IAccessControlProcessFactory m_ProcessFactory;
		IAccessControlProcess m_Subprocess;

		public AccessControlProcessManager(IAccessControlProcessFactory processFactory)
		{
			m_ProcessFactory = processFactory;
		}

		int IAccessControlProcessManager.StartProcess()
		{
			if (m_Subprocess != null)
			{
				return m_Subprocess.Port;
			}

			m_Subprocess = m_ProcessFactory.CreateAndWait();

			return m_Subprocess.Port;
		}

		void IAccessControlProcessManager.StopProcess()
		{
			if (m_Subprocess != null)
			{
				// Dispose calls Stop again; the second call returns early because the mutex is
				// already released.
				m_Subprocess.Stop();
				m_Subprocess.Dispose();
				m_Subprocess = null;
			}
		}

		void IDisposable.Dispose()
		{
			((IAccessControlProcessManager)this).StopProcess();
		}
	}
}
