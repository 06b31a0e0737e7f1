/*
 * Keeps one process-wide provider that fetches the wrapper on first use and caches a single ALM
 * session, which later requests reuse.
 */
namespace Siemens.Automation.Licensing.Alm
{
	internal class AlmSessionProvider
	{
		private static readonly object m_Lock = new object();
		private static AlmSessionProvider m_Instance;

		private AlmWrapper m_AlmWrapper;

		private AlmSessionProvider()
		{ }

		internal static AlmSessionProvider Instance
		{
			get
			{
				lock (m_Lock)
				{
					// The lock makes concurrent first calls share one instance.
					return m_Instance ?? (m_Instance = new AlmSessionProvider());
				}
			}
		}

		/// <summary>
		/// Stores the ALM session.
		/// </summary>
		internal AlmSession AlmSession { get; private set; }

		/// <summary>
		/// Gets an ALM session.
		/// </summary>
		/// <returns>ALM session.</returns>
		internal AlmSession GetAlmSession()
		{
			if (m_AlmWrapper == null)
			{
				m_AlmWrapper = AlmWrapper.Instance;
			}

			// A null session is not cached, so the next call tries again.
			return AlmSession ?? (AlmSession = m_AlmWrapper.CreateAlmSession());
		}
	}
}
