/*
 * Holds the name of the user this process acts as, starting from the Windows login, and decides
 * whether another name is that user. Names are compared without their domain part and without
 * regard to case, so "DOMAIN\alice" and "ALICE" count as the same user.
 */
using System;
using System.Security.Principal;

namespace Siemens.Automation.Multiuser.Administration
{
	public class MutableUserInfo : IUserInfo
	{
		public string CurrentUserName
		{
			get
			{
				// The lock is static, so reads and writes of the name are serialised across every
				// instance.
				lock (s_Lock)
				{
					return m_CurrentUserName;
				}
			}
			set
			{
				lock (s_Lock)
				{
					m_CurrentUserName = value;
				}
			}
		}

		/// <summary>
		/// Read once, as the process's domain and user name joined by a backslash.
		/// </summary>
		internal static string DefaultUserName { get; } = Environment.UserDomainName + "\\" + Environment.UserName;

		public bool IsCurrentUser(string userName)
		{
			// Null or empty names never match, so the trim below never sees them.
			if (string.IsNullOrEmpty(userName))
			{
				return false;
			}
			return StringComparer.CurrentCultureIgnoreCase.Equals(RemoveDomainFromUserName(CurrentUserName), RemoveDomainFromUserName(userName));
		}

		private string RemoveDomainFromUserName(string fullUserName)
		{
			// Trimming first makes "\alice\" become "alice", which then has no backslash and is
			// returned whole.
			fullUserName = fullUserName.Trim('\\');
			if (!(fullUserName.Contains("\\")))
			{
				return fullUserName;
			}
			// Only the first backslash splits: "A\b\c" yields "b\c".
			return fullUserName.Substring(fullUserName.IndexOf("\\", StringComparison.InvariantCulture) + 1);
		}

		private string m_CurrentUserName = DefaultUserName;
		private static readonly object s_Lock = new object();
	}
}
