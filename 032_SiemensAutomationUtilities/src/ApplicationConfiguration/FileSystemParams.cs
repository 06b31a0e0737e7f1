using System.Collections.Generic;
#if !FORCE_NAMESPACES
using TypeForwarder.ComponentContracts;
#endif

namespace Siemens.Automation.Utilities.ApplicationConfiguration
{
	/// <summary>
	/// Represents a file system parameters object. The file system parameter object consists of extra paths that are relevant for accessing the file system.
	/// </summary>
	[PublicUse]
	public sealed class FileSystemParams
	{
		/// <summary>
		/// Initializes a new file system parameter object.
		/// </summary>
		///<param name="allUsersAbsolutePath">A path where files that should be shared between all windows user accounts are stored.</param>
		///<param name="tempDirAbsolutePath">A path where temporary files should be stored.</param>
		public FileSystemParams(string allUsersAbsolutePath = null, string tempDirAbsolutePath = null)
		{
			m_AllUsersAbsolutePath = allUsersAbsolutePath;
			m_TempDirAbsolutePath = tempDirAbsolutePath;
		}

		/// <summary>
		/// Gets a path where files that should be shared between all windows user accounts are stored.
		/// </summary>
		public string AllUsersAbsolutePath
		{
			get
			{
				return m_AllUsersAbsolutePath;
			}
		}

		///<summary>
		/// Gets a path where temporary files should be stored.
		///</summary>
		public string TempDirAbsolutePath
		{
			get
			{
				return m_TempDirAbsolutePath;
			}
		}

		internal IList<string> GetAdditionalPaths()
		{
			var list = new List<string>();
			if (!string.IsNullOrEmpty(m_AllUsersAbsolutePath))
			{
				list.Add(m_AllUsersAbsolutePath);
			}
			if (!string.IsNullOrEmpty(m_TempDirAbsolutePath))
			{
				list.Add(m_TempDirAbsolutePath);
			}
			return list;
		}

		public override string ToString()
		{
			var additionalDirs = string.Join(",",
					string.IsNullOrEmpty(m_AllUsersAbsolutePath) ? string.Empty : "AllUsers",
					string.IsNullOrEmpty(m_TempDirAbsolutePath) ? string.Empty : "TempDir");
			return string.Format("FileSystemParams({0})", additionalDirs);
		}

		private readonly string m_AllUsersAbsolutePath;
		private readonly string m_TempDirAbsolutePath;
	}
}
