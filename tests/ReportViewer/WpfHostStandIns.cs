using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Siemens.Automation.Diagnostics.Report.Viewer.ViewModel;

namespace Siemens.Automation.Tests.ReportViewer
{
    /// <summary>
    /// What the WPF host hands the view models here. Mono has no PresentationFramework, but the
    /// view manager's interface names its MessageBoxResult, so no implementation of it can load
    /// until that name resolves: the three message box enums are given to Mono in a small
    /// in-memory assembly when (and only when) PresentationFramework cannot be found.
    /// </summary>
    internal static class WpfHostStandIns
    {
        private static readonly object s_Lock = new object();
        private static Assembly s_PresentationFramework;

        static WpfHostStandIns()
        {
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
                new AssemblyName(args.Name).Name == "PresentationFramework" ? PresentationFrameworkEnums() : null;
        }

        private static Assembly PresentationFrameworkEnums()
        {
            lock (s_Lock)
            {
                if (s_PresentationFramework == null)
                {
                    var assembly = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("PresentationFramework"), AssemblyBuilderAccess.Run);
                    var module = assembly.DefineDynamicModule("PresentationFramework");
                    foreach (var name in new[] { "MessageBoxResult", "MessageBoxButton", "MessageBoxImage" })
                    {
                        module.DefineEnum("System.Windows." + name, TypeAttributes.Public, typeof(int)).CreateType();
                    }
                    s_PresentationFramework = assembly;
                }
                return s_PresentationFramework;
            }
        }

        /// <summary>A view manager that records the folders it is asked to open.</summary>
        public static IReportViewerViewManager ViewManager(List<string> openedDirectories)
        {
            return (IReportViewerViewManager)new RecordingViewManager(openedDirectories).GetTransparentProxy();
        }

        private sealed class RecordingViewManager : RealProxy
        {
            private readonly List<string> m_OpenedDirectories;

            public RecordingViewManager(List<string> openedDirectories)
                : base(typeof(IReportViewerViewManager))
            {
                m_OpenedDirectories = openedDirectories;
            }

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                if (call.MethodName != nameof(IViewManager.OpenDirectory))
                {
                    throw new NotSupportedException(call.MethodName);
                }
                m_OpenedDirectories.Add((string)call.InArgs[0]);
                return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
