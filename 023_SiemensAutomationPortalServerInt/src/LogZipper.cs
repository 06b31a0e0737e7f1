/*
 * Collects server and project log files, plus matching Application event log entries, into one
 * archive. Zip asks before going on while the service runs, and turns path, I/O and access errors
 * into an error message and false. ZipInternal resolves the target file against the repository
 * path from the configuration and confirms any overwrite. It then copies each file from
 * GetRelevantLogFiles into a flat entry named through GetRelativePath, and adds the event log
 * entries last.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Siemens.Automation.Archiving;
using Siemens.Automation.Portal.Server.Configuration;
using Siemens.Automation.Portal.Server.Host.Configuration;
using Siemens.Automation.Portal.Server.Interactive.Installation;
using Siemens.Automation.Multiuser.Server.Common;

namespace Siemens.Automation.Portal.Server.Interactive
{
   internal class LogZipper
   {
      private readonly IFeedback m_Feedback;
      private readonly ConfigFile m_ConfigFile;

      /// <summary>
      /// The same folder name is looked up under the repository root and inside each project
      /// folder.
      /// </summary>
      private const string s_LogsDirecoryName = "logs";
      private const string s_ProjDirectoryName = "proj";

      public LogZipper(IFeedback feedback, ConfigFile configFile)
      {
         m_Feedback = feedback;
         m_ConfigFile = configFile;
      }

      public bool Zip(string fileName)
      {
         if (ServiceInstallHelper.IsServiceRunning())
         {
            m_Feedback.Warning(Resources.Server_is_currently_running__Some_log_files_may_be_incomplete);
            // The default true lets a forced run continue even though some logs may be incomplete.
            if (!m_Feedback.Decision(Resources.Do_you_want_to_proceed_anyway, true))
            {
               return false;
            }
         }

         try
         {
            return ZipInternal(fileName);
         }
         catch (PathTooLongException pathTooLongException)
         {
            m_Feedback.Error(pathTooLongException.Message);
            return false;
         }
         catch (IOException ioException)
         {
            m_Feedback.Error(ioException.Message);
            return false;
         }
         catch (UnauthorizedAccessException unauthorizedAccessException)
         {
            m_Feedback.Error(unauthorizedAccessException.Message);
            return false;
         }
      }

      private bool ZipInternal(String fileName)
      {
         ServerSettings configuration;
         if (!m_ConfigFile.TryRead(out configuration))
         {
            m_Feedback.Error(Resources.Failed_to_read_configuration);
            return false;
         }

         string baseRepositoryPath = configuration.RepositoryPath;
         // This URI is the base for entry names; GetRelativePath shows how a trailing separator on
         // the path changes them.
         Uri baseRepositoryUri = new Uri(baseRepositoryPath);

         if (!Path.IsPathRooted(fileName))
         {
            // Example: "out\x.zip" with repository "C:\Repo" becomes "C:\Repo\out\x.zip".
            fileName = Path.Combine(baseRepositoryPath, fileName);
         }

         // A name ending in a separator, such as "out\", has no file part and becomes
         // "out\logs.zip" inside that folder.
         if (string.IsNullOrEmpty(Path.GetFileName(fileName)))
         {
            fileName = Path.Combine(fileName, "logs.zip");
         }

         if (File.Exists(fileName))
         {
            // A forced run overwrites. Declining ends the run with false and keeps the existing
            // file.
            if (m_Feedback.Decision(string.Format(Resources.File_0_already_exists_Do_you_want_to_overwrite, fileName), true))
            {
               File.Delete(fileName);
            }
            else
            {
               return false;
            }
         }

         var directory = Path.GetDirectoryName(fileName);
         // GetDirectoryName yields null for a root path, which has no folder to create.
         if (directory == null)
         {
            m_Feedback.Error(string.Format(Resources.File_name_has_an_invalid_path_0, fileName));
            return false;
         }

         // This creates any missing parent folders and leaves existing ones as they are.
         Directory.CreateDirectory(directory);

         using (var zip = ArchivingServiceFacade.ArchivingService.CreateNew(new FileBasedArchiveInfo(fileName, ArchiveFormat.Default)))
         {
            foreach (string logFile in GetRelevantLogFiles(baseRepositoryPath))
            {
               m_Feedback.Info(string.Format(Resources.Zipping_0, logFile));
               // Example: repository "C:\Repo\" and file "C:\Repo\proj\A\logs\x.log" give
               // "proj\A\logs\x.log", stored as "proj-A-logs-x.log". All entries sit at the
               // archive root, and same-named files from different projects stay distinct.
               var entryName = GetRelativePath(logFile, baseRepositoryUri).Replace(Path.DirectorySeparatorChar, '-');

               // ReadWrite sharing allows reading logs that the running server still holds open
               // for writing.
               using (var zipEntryStream = File.Open(logFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
               {
                  using (var file = zip.CreateFile(entryName))
                  {
                     using (var destination = file.OpenWrite())
                     {
                        zipEntryStream.CopyTo(destination);
                     }
                  }
               }
            }

            ZipEventLog(zip);

            m_Feedback.Success(string.Format(Resources.Successfully_zipped_logs_into_file_0, fileName));
         }

         return true;
      }

      /// <summary>
      /// Returns the top-level files of repository\logs, then the top-level files of the logs
      /// folder under each immediate subfolder of repository\proj. Missing folders are skipped, so
      /// the result may be empty, and no search goes deeper.
      /// </summary>
      internal IEnumerable<string> GetRelevantLogFiles(string repositoryPath)
      {
         var result = new List<string>();

         var serverLogsDirectory = Path.Combine(repositoryPath, s_LogsDirecoryName);
         if (Directory.Exists(serverLogsDirectory))
         {
            result.AddRange(Directory.GetFiles(serverLogsDirectory));
         }

         var projectsDirectory = new DirectoryInfo(Path.Combine(repositoryPath, s_ProjDirectoryName));
         if (!projectsDirectory.Exists)
         {
            return result;
         }

         var allProjects = projectsDirectory.GetDirectories();
         foreach (var projectDir in allProjects)
         {
            var projectLogDirectory = Path.Combine(projectDir.FullName, s_LogsDirecoryName);
            if (Directory.Exists(projectLogDirectory))
            {
               result.AddRange(Directory.GetFiles(projectLogDirectory));
            }
         }

         return result;
      }

      private void ZipEventLog(IWriteableDirectory zip)
      {
         m_Feedback.Info(Resources.Zipping_relevant_entries_from_Application_Event_Logs);
         using (var file = zip.CreateFile("Application_Event_Log.log"))
            {
               using (var destination = file.OpenWrite())
               {
                  using (var writer = new StreamWriter(destination))
                  {
                     using (var log = new EventLog("application"))
                     {
                        // Only entries whose source equals the service name are kept, and each
                        // becomes "time: type - message". The query is lazy and is read while the
                        // log is still open.
                        var events = from EventLogEntry e in log.Entries where e.Source == ProductInfo.ServiceName select string.Format("{0}: {1} - {2}", e.TimeGenerated, e.EntryType, e.Message);
                        foreach (var line in events)
                        {
                           writer.WriteLine(line);
                        }
                        writer.Close();
                     }
                  }
               }
            }
      }

      /// <summary>
      /// A root without a trailing slash has its last segment treated as a file. Root
      /// "C:\TIA\Server" with file "C:\TIA\Server\logs\a.log" gives "Server\logs\a.log", while
      /// "C:\TIA\Server\" gives "logs\a.log". Slashes become the platform separator and percent
      /// escapes such as %20 are decoded.
      /// </summary>
      public static String GetRelativePath(String file, Uri root) {
         Uri fileUri = new Uri(file);

         return Uri.UnescapeDataString(root.MakeRelativeUri(fileUri).ToString().Replace('/', Path.DirectorySeparatorChar));
      }
   }
}
