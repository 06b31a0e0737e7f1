using System;
using System.IO;
using log4net;
using Ninject;
using Ninject.Activation;
using Siemens.Automation.Multiuser.Communication.Common.Services;
using Siemens.Automation.Multiuser.Server.Common.Alerts;
using Siemens.Automation.Multiuser.Server.Common.Lifetime;

namespace Siemens.Automation.Portal.Server.Host.Configuration
{
	/// <summary>
	/// Represents the ServerFolders. Controls the Repository path and some other folder configurations.
	/// </summary>
	internal class ServerFolders : IInitializable, IDisposable
	{
		#region private

		private readonly string m_RepositoryPath;
		private readonly bool m_IsDefaultRepository;

		private readonly IAlertService m_AlertService;

		private FolderLock m_Lock;

		#endregion private

		#region constructor

		/// <summary>
		/// Initialize an instance of the <see cref="ServerFolders" /> class.
		/// </summary>
		/// <param name="settings">Server Settings.</param>
		/// <param name="alertService">The alert service.</param>
		public ServerFolders(ServerSettings settings, IAlertService alertService)
		{
			string fromSettings = settings.RepositoryPath;
			// A null or empty setting selects the per-user default folder, which is versioned by
			// product version.
			m_IsDefaultRepository = string.IsNullOrEmpty(fromSettings);
			m_RepositoryPath = m_IsDefaultRepository ? GetDefaultRepositoryFolder() : fromSettings;

			m_AlertService = alertService;
			// The alerts folder is registered in the constructor, before Initialize creates it on
			// disk.
			m_AlertService.SetAlertsFolder(GetAlertsFolder());
		}

		#endregion constructor

		#region properties

		/// <summary>
		/// Gets the logging instance.
		/// </summary>
		[Inject]
		public ILog Log
		{
			get;
			set;
		}

		#endregion properties

		#region methods

		/// <summary>
		/// Get default repository folder.
		/// </summary>
		/// <returns>The default repository folder.</returns>
		public static string GetDefaultRepositoryFolder()
		{
			return Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
				"Siemens",
				"Automation",
				"Multiuser Server",
				Multiuser.Server.Common.ProductInfo.Version);
		}

		/// <summary>
		/// Get default config folder.
		/// </summary>
		/// <returns>The default config folder.</returns>
		public static string GetDefaultConfigFolder()
		{
			return Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
				"Siemens",
				"Automation",
				"Multiuser",
				Multiuser.Server.Common.ProductInfo.Version,
				"ServiceSettings");
		}

		/// <summary>
		/// Initializes this instance.
		/// </summary>
		public void Initialize()
		{
			// Order matters: write access is verified and the subfolders are created before the
			// path checks run, so an invalid path may already have created folders before it is
			// rejected.
			string repositoryPath = GetRepositoryFolder();
			AccessRightsVerifier.VerifyWriteAccessInLocation(repositoryPath);

			Directory.CreateDirectory(GetDbFolder());
			Directory.CreateDirectory(GetProjectsFolder());
			Directory.CreateDirectory(GetAlertsFolder());

			ILog log = Log;
			if (m_IsDefaultRepository)
			{
				log.Warn("Repository folder not configured, default will be used.");
			}

			log.InfoFormat("Using repository folder '{0}'.", repositoryPath);

			EnsureIsAbsolute(repositoryPath);
			EnsureHasValidLength(repositoryPath);

			// DirectoryInfo resolves the path to a full path so that DriveInfo receives a rooted
			// path.
			DriveInfo driveInfo = new DriveInfo(new DirectoryInfo(repositoryPath).FullName);

			EnsureIsOnFixedDrive(repositoryPath, driveInfo);
			EnsureDiskSpace(repositoryPath, driveInfo);

			// The lock is held until Dispose; if any earlier check throws, no lock is taken and
			// Dispose does nothing.
			m_Lock = FolderLock.Acquire(repositoryPath);
			log.Debug("Acquired lock on repository folder.");
		}


		/// <summary>
		/// Ensures that <see cref="DriveInfo"/> is located on NTFS file system.
		/// </summary>
		/// <param name="repository">Folder path.</param>
		/// <param name="drive">Instance of <see cref="DriveInfo"/> that represents drive which contains <see cref="repository"/>.</param>
		public static void EnsureDriveIsNtfs(string repository, DriveInfo drive)
		{
			if (drive.DriveFormat != "NTFS")
			{
				throw new NotSupportedException($"Repository [{repository}] must be located on NTFS file system. Current file system {drive.DriveFormat} is not supported.");
			}
		}

		/// <summary>Ensures that repository path is absolute.</summary>
		/// <param name="repository">Folder path.</param>
		public static void EnsureIsAbsolute(string repository)
		{
			// RelativeOrAbsolute only rejects malformed strings; the absolute check follows. A
			// drive path such as "C:\\repo" parses as an absolute file URI.
			if (!Uri.TryCreate(repository, UriKind.RelativeOrAbsolute, out var path))
			{
				throw new ArgumentException($"Provided repository path [{repository}] is not valid.", nameof(repository));
			}

			if (!path.IsAbsoluteUri)
			{
				throw new NotSupportedException($"Repository path [{repository}] is not an absolute path. Please specify an absolute path for your repository");
			}
		}

		///<summary>
		/// Ensures that <see cref="DriveInfo"/> is located on fixed drive.
		/// </summary>
		/// <param name="repository">Folder path.</param>
		/// <param name="drive">Instance of<see cref="DriveInfo"/> that represents drive which contains <see cref="repository"/>.</param>
		public static void EnsureIsOnFixedDrive(string repository, DriveInfo drive)
		{
			if (drive.DriveType != DriveType.Fixed)
			{
				throw new NotSupportedException($"Repository [{repository}] is located either on a removable, network or RAM drive. Only locations on a fixed drive are supported. Please move your repository.");
			}
		}

		/// <summary>
		/// Ensures that length of the repository path is valid.
		/// </summary>
		/// <param name="repository">Folder path.</param>
		public static void EnsureHasValidLength(string repository)
		{
			// A limit of 70 characters leaves room for the db\, proj\ and alerts\ subfolders and
			// the files beneath them.
			if (repository.Length > s_MaxRepositoryPathLength)
			{
				throw new PathTooLongException($"Repository path '{repository}' has {repository.Length} characters. Maximum supported path length for repository is {s_MaxRepositoryPathLength} characters.");
			}
		}

		/// <summary>
		/// Gets the repository folder.
		/// </summary>
		public string GetRepositoryFolder()
		{
			return m_RepositoryPath;
		}

		/// <summary>
		/// Gets the db folder.
		/// </summary>
		public string GetDbFolder()
		{
			return GetDbFolder(GetRepositoryFolder());
		}

		/// <summary>
		/// Gets the projects folder.
		/// </summary>
		public string GetProjectsFolder()
		{
			return GetProjectsFolder(GetRepositoryFolder());
		}

		/// <summary>
		/// Gets the alerts folder.
		/// </summary>
		public string GetAlertsFolder()
		{
			return Path.Combine(GetRepositoryFolder(), AlertsFolderName);
		}

		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		public void Dispose()
		{
			m_Lock?.Dispose();
		}

		#endregion methods

		#region help methods

		/// <summary>
		/// Ensures that there is sufficient amount of free space on hard drive.
		/// </summary>
		/// <param name="repositoryPath">Repository path.</param>
		/// <param name="drive">instance of the <see cref="DriveInfo"/>.</param>
		private void EnsureDiskSpace(string repositoryPath, DriveInfo drive)
		{
			// Low disk space never fails startup; it only logs a warning and raises a "DiskFull"
			// alert.
			long freeBytes;

			try
			{
				freeBytes = drive.AvailableFreeSpace;
			}
			catch (UnauthorizedAccessException e)
			{
				Log.Warn($"Unable to get free disk space for folder [{repositoryPath}]. Error: {e.Message}");
				return;
			}
			catch (IOException e)
			{
				Log.Warn($"Unable to get free disk space for folder [{repositoryPath}]. Error: {e.Message}");
				return;
			}

			// Integer division truncates the value, for example 3,221,225,471 bytes gives 2 GB and
			// triggers the alert, while 3,221,225,472 bytes gives 3 GB and does not.
			long freeGigabytes = freeBytes / s_BytesInGigabyte;
			Log.Debug($"Available disk space space {freeGigabytes}GB, {freeBytes}B");

			if (freeGigabytes < s_MinFreeGigabytes)
			{
				Log.WarnFormat($"Disk space for repository is critically low. Required {s_MinFreeGigabytes}GB. Repository location:[{repositoryPath}].");
				m_AlertService.AddOrUpdate("DiskFull", $"Disk space for repository is critically low. Required {s_MinFreeGigabytes}GB. Repository location:[{repositoryPath}].");
			}
		}

		#endregion help methods

		#region static

		/// <summary>
		/// Get the db folder name.
		/// </summary>
		/// <param name="repositoryPath">The repositoryPath.</param>
		/// <returns>Full path to the DB folder.</returns>
		public static string GetDbFolder(string repositoryPath)
		{
			return Path.Combine(repositoryPath, DbFolderName);
		}

		/// <summary>
		/// Get the projects folder name.
		/// </summary>
		/// <param name="repositoryPath">The repositoryPath.</param>
		/// <returns>Full path to the projects folder.</returns>
		public static string GetProjectsFolder(string repositoryPath)
		{
			return Path.Combine(repositoryPath, ProjectsFolderName);
		}

		#endregion static

		#region const

		/// <summary>
		/// Specifies name of the folder where databases are stored.
		/// </summary>
		public const string DbFolderName = "db";

		/// <summary>
		/// Specifies name of the folder where projects are stored.
		/// </summary>
		public const string ProjectsFolderName = "proj";

		/// <summary>
		/// Specifies name of the folder where alert files are stored.
		/// </summary>
		public const string AlertsFolderName = "alerts";

		/// <summary>
		/// Specifies minimum amount of free disk space in the repository in GB.
		/// </summary>
		private const long s_MinFreeGigabytes = 3;

		/// <summary>
		/// Specifies number of bytes in GB.
		/// </summary>
		private const long s_BytesInGigabyte = 1073741824;

		/// <summary>
		/// Specifies maximum number of characters for repository path.
		/// </summary>
		private const int s_MaxRepositoryPathLength = 70;

		#endregion const
	}
}
