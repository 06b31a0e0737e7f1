using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Text;
using System.Threading;
using CommandLine;
using log4net;
using Ninject;
using Siemens.Automation.Multiuser.Communication.Common;
using Siemens.Automation.Multiuser.Server.Common.Logging;
using Siemens.Automation.Portal.Server.Configuration;
using Siemens.Automation.Portal.Server.Host.Configuration;
using Siemens.Automation.Portal.Server.Interactive;
using Siemens.Automation.Portal.Server.Interactive.Installation;
using Siemens.Automation.Portal.Server.ServiceContract;

namespace Siemens.Automation.Tests.RepositoryServer
{
    /// <summary>
    /// Runs the server program `musrv`: as a process ("mono &lt;exe&gt; verb …", as a user does,
    /// with the configuration file at its real place) or in this process through
    /// InteractiveProgram, with the bindings of InteractiveProgram.Main and the configuration file
    /// at another place (ConfigFile's own path argument).
    /// </summary>
    internal static class Musrv
    {
        public static string BinFolder => Path.GetDirectoryName(typeof(InteractiveProgram).Assembly.Location);

        public static string ExePath => typeof(InteractiveProgram).Assembly.Location;

        /// <summary>
        /// The configuration file the program reads when nothing else is given.
        /// </summary>
        public static string RealConfigFile => new ConfigFile().FileName;

        public static int Run(out string output, params string[] args)
        {
            var startInfo = new ProcessStartInfo("mono", "\"" + ExePath + "\" " + string.Join(" ", Array.ConvertAll(args, a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = BinFolder,
            };
            var text = new StringBuilder();
            using (var process = Process.Start(startInfo))
            {
                process.StandardInput.Close();
                process.OutputDataReceived += (s, e) => { lock (text) { text.AppendLine(e.Data); } };
                process.ErrorDataReceived += (s, e) => { lock (text) { text.AppendLine(e.Data); } };
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                if (!process.WaitForExit(180000))
                {
                    process.Kill();
                    throw new TimeoutException("musrv " + string.Join(" ", args) + " did not end.");
                }
                process.WaitForExit();
                lock (text)
                {
                    output = text.ToString();
                }
                return process.ExitCode;
            }
        }

        /// <summary>
        /// InteractiveProgram.Run with Main's bindings, but the configuration file given. Only for
        /// arguments that parse (a parse failure ends the process, as the parser does).
        /// </summary>
        public static int RunInProcess(string configFile, out string output, params string[] args)
        {
            var previous = Console.Out;
            var writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                using (var kernel = new StandardKernel())
                {
                    kernel.Bind<ILog>().ToConstant(NullLog.Instance);
                    kernel.Bind<ResourceLimits>().ToSelf().InSingletonScope();
                    kernel.Bind<Installer>().ToSelf();
                    kernel.Bind<ConfigFile>().ToConstant(new ConfigFile(configFile));
                    kernel.Bind<IFeedback>().To<ConsoleFeedback>().InSingletonScope();
                    kernel.Bind<ServiceInstallHelper>().ToSelf();
                    kernel.Bind<Parser>().ToConstant(Parser.Default);
                    kernel.Bind<InteractiveProgram>().ToSelf();
                    kernel.Bind<LogZipper>().ToSelf();
                    return kernel.Get<InteractiveProgram>().Run(args);
                }
            }
            finally
            {
                Console.SetOut(previous);
                output = writer.ToString();
            }
        }

        /// <summary>
        /// A client channel to one endpoint of the repository host on 127.0.0.1; dispose it (as
        /// IDisposable) after use.
        /// </summary>
        public static T Open<T>(int port, string contractPath)
        {
            var address = $"net.tcp://127.0.0.1:{port}/{PathProvider.GetRepositoryHostPath()}/{contractPath}";
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress(address));
            // Mono's net.tcp channel factory leaves an ambient transaction scope on the thread
            // that opens it (closing completes it but never disposes it); opened on a thread of
            // its own, it does not reach the tests' thread, where SQLite would enlist in it.
            var opener = new Thread(() => factory.Open());
            opener.Start();
            opener.Join();
            T channel;
            try
            {
                channel = factory.CreateChannel();
            }
            catch
            {
                CloseOrAbort(factory);
                throw;
            }
            lock (s_Factories)
            {
                s_Factories.Add(channel, factory);
            }
            return channel;
        }

        /// <summary>
        /// The factory of each open channel, closed with it.
        /// </summary>
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<object, ICommunicationObject> s_Factories = new System.Runtime.CompilerServices.ConditionalWeakTable<object, ICommunicationObject>();

        public static IProjectRepositoryContract OpenRepository(int port) => Open<IProjectRepositoryContract>(port, PathProvider.GetRepositoryContractPath());

        public static IPortalSecurityContract OpenSecurity(int port) => Open<IPortalSecurityContract>(port, PathProvider.GetRepositorySecurityContractPath());

        /// <summary>
        /// Waits until the service listens on its port, then calls Ping.
        /// </summary>
        public static bool WaitForPing(int port, TimeSpan timeout)
        {
            if (!SpinWait.SpinUntil(() => IsListening(port), timeout))
            {
                return false;
            }

            var client = OpenRepository(port);
            try
            {
                client.Ping();
                return true;
            }
            finally
            {
                Close(client);
            }
        }

        public static void Close(object channel)
        {
            CloseOrAbort((ICommunicationObject)channel);
            ICommunicationObject factory;
            lock (s_Factories)
            {
                if (!s_Factories.TryGetValue(channel, out factory))
                {
                    return;
                }
                s_Factories.Remove(channel);
            }
            CloseOrAbort(factory);
        }

        private static void CloseOrAbort(ICommunicationObject communicationObject)
        {
            try
            {
                communicationObject.Close();
            }
            catch (CommunicationException)
            {
                communicationObject.Abort();
            }
            catch (TimeoutException)
            {
                communicationObject.Abort();
            }
        }

        public static bool IsListening(int port)
        {
            try
            {
                using (var client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, port);
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Keeps the configuration file at its real place as it was: saved at the start, put back at
    /// the end (or removed if there was none).
    /// </summary>
    internal sealed class RealConfigBackup : IDisposable
    {
        private readonly string m_File = Musrv.RealConfigFile;
        private readonly string m_Saved;

        public RealConfigBackup()
        {
            m_Saved = File.Exists(m_File) ? File.ReadAllText(m_File) : null;
        }

        public void Dispose()
        {
            if (m_Saved != null)
            {
                File.WriteAllText(m_File, m_Saved);
            }
            else if (File.Exists(m_File))
            {
                File.Delete(m_File);
            }
        }
    }
}
