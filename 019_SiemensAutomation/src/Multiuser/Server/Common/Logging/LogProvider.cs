using System;
using System.IO;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using Ninject.Activation;

namespace Siemens.Automation.Multiuser.Server.Common.Logging
{
    /// <summary>
    /// Gives each server process its log: a rolling file "logs/&lt;fileName&gt;.log" below its
    /// root folder (a repository or a project folder), where the log collection of the server
    /// looks for it. Without debug logging only Info and above is written. Each requesting class
    /// gets a logger named after it, in a log4net repository of this provider.
    /// </summary>
    public class LogProvider : Provider<ILog>
    {
        private const string s_LogsFolderName = "logs";
        private const string s_Pattern = "%date [%thread] %-5level %logger - %message%newline";

        private readonly string m_Name;
        private readonly string m_RepositoryName;

        public LogProvider(string rootFolder, string name, bool enableDebugLog, string fileName)
        {
            if (rootFolder == null) { throw new ArgumentNullException(nameof(rootFolder)); }
            if (fileName == null) { throw new ArgumentNullException(nameof(fileName)); }

            m_Name = name ?? fileName;
            m_RepositoryName = m_Name + "-" + Guid.NewGuid().ToString("N");
            var hierarchy = (Hierarchy)LogManager.CreateRepository(m_RepositoryName);

            var layout = new PatternLayout(s_Pattern);
            layout.ActivateOptions();
            var appender = new RollingFileAppender
            {
                File = Path.Combine(rootFolder, s_LogsFolderName, fileName + ".log"),
                AppendToFile = true,
                RollingStyle = RollingFileAppender.RollingMode.Size,
                MaxSizeRollBackups = 10,
                MaximumFileSize = "10MB",
                StaticLogFileName = true,
                LockingModel = new FileAppender.MinimalLock(),
                Layout = layout,
            };
            appender.ActivateOptions();

            hierarchy.Root.AddAppender(appender);
            hierarchy.Root.Level = enableDebugLog ? Level.Debug : Level.Info;
            hierarchy.Configured = true;
        }

        protected override ILog CreateInstance(IContext context)
        {
            var loggerName = context?.InjectedInto?.FullName ?? m_Name;
            return LogManager.GetLogger(m_RepositoryName, loggerName);
        }
    }
}
