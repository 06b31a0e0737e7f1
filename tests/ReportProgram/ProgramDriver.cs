using System;
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Siemens.Automation.Diagnostics;
using Xunit;

namespace Siemens.Automation.Tests.ReportProgram
{
    /// <summary>
    /// The report program's tests share one kernel (ReportManager allows one report per process), so
    /// they run one after the other.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class ReportProgramCollection
    {
        public const string Name = "ReportProgram";
    }

    /// <summary>
    /// Runs the report program's start (ReportForm.Main) on its own UI thread and drives its screens
    /// from the test thread (the tests run on Xvfb). The test project does not reference WinForms,
    /// so the forms are reached by reflection.
    /// </summary>
    internal static class ProgramDriver
    {
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);

        private const BindingFlags Instance = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        public static readonly Assembly WinForms = Assembly.Load("System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");

        public static readonly Assembly Report = Assembly.Load("Siemens.Automation.Diagnostics.Report");

        public static string ReportExe => Report.Location;

        public static Type ReportType(string name) => Report.GetType("Siemens.Automation.Diagnostics." + name, true);

        /// <summary>An exit code of the program (ReportForm.ReturnValue).</summary>
        public static int ReturnValue(string name) => Convert.ToInt32(Enum.Parse(ReportType("ReportForm").GetNestedType("ReturnValue"), name));

        /// <summary>Runs ReportForm.Main with the arguments; the task gives its exit code.</summary>
        public static Task<int> StartMain(params string[] args)
        {
            MethodInfo main = ReportType("ReportForm").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            return Run(() => (int)main.Invoke(null, new object[] { args }));
        }

        /// <summary>Runs a default UI as Main does: the kernel's control from the arguments, the form's Initialize and Run, then Close; the task gives the exit code.</summary>
        public static Task<int> StartDefaultUI(string formType, params string[] args)
        {
            return Run(() =>
            {
                IReportControl control = ReportManager.Initialize(args);
                try
                {
                    var ui = (ICustomUI)Activator.CreateInstance(ReportType(formType));
                    Assert.True(ui.Initialize(control));
                    ui.Run();
                }
                finally
                {
                    control.Close();
                }
                return Environment.ExitCode;
            });
        }

        private static Task<int> Run(Func<int> program)
        {
            var result = new TaskCompletionSource<int>();
            var thread = new Thread(() =>
            {
                // The program works in its own folder (it makes it the current directory and loads
                // its plug-ins from there): while it runs, this test host's base is the program's
                // folder, as when the program is started.
                object setup = typeof(AppDomain).GetProperty("SetupInformationNoCopy", Instance).GetValue(AppDomain.CurrentDomain);
                FieldInfo applicationBase = typeof(AppDomainSetup).GetField("application_base", Instance);
                object testBase = applicationBase.GetValue(setup);
                string testDirectory = Environment.CurrentDirectory;
                applicationBase.SetValue(setup, System.IO.Path.GetDirectoryName(ReportExe) + System.IO.Path.DirectorySeparatorChar);
                try
                {
                    result.SetResult(program());
                }
                catch (Exception ex)
                {
                    result.SetException(ex);
                }
                finally
                {
                    applicationBase.SetValue(setup, testBase);
                    Environment.CurrentDirectory = testDirectory;
                    Environment.ExitCode = 0;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            return result.Task;
        }

        public static int Wait(Task<int> main)
        {
            Assert.True(main.Wait(Timeout), "the report program did not end");
            return main.Result;
        }

        /// <summary>Waits until a form of the program's type is shown and returns it.</summary>
        public static object WaitForForm(string typeName, Task<int> main = null)
        {
            Type type = typeName.Contains(".") ? WinForms.GetType(typeName, true) : ReportType(typeName);
            var watch = Stopwatch.StartNew();
            while (watch.Elapsed < Timeout)
            {
                if (main != null && main.IsCompleted)
                {
                    throw new InvalidOperationException("The report program ended with " + main.Result + " before " + typeName + " was shown");
                }
                object form = FindForm(type);
                if (form != null)
                {
                    Thread.Sleep(500);
                    return form;
                }
                Thread.Sleep(100);
            }
            throw new TimeoutException(typeName + " was not shown");
        }

        public static object FindForm(Type type)
        {
            try
            {
                var openForms = (IEnumerable)WinForms.GetType("System.Windows.Forms.Application").GetProperty("OpenForms").GetValue(null);
                foreach (object form in openForms)
                {
                    if (type.IsInstanceOfType(form) && (bool)Get(form, "Visible") && (bool)Get(form, "IsHandleCreated"))
                    {
                        return form;
                    }
                }
            }
            catch (InvalidOperationException)
            {
                // the collection changed while it was read
            }
            return null;
        }

        /// <summary>Reads a property (the most derived one of that name).</summary>
        public static object Get(object owner, string property)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                PropertyInfo info = type.GetProperty(property, Instance | BindingFlags.DeclaredOnly);
                if (info != null)
                {
                    return info.GetValue(owner);
                }
            }
            throw new MissingMemberException(owner.GetType().Name, property);
        }

        public static void Set(object owner, string property, object value)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                PropertyInfo info = type.GetProperty(property, Instance | BindingFlags.DeclaredOnly);
                if (info != null)
                {
                    info.SetValue(owner, value);
                    return;
                }
            }
            throw new MissingMemberException(owner.GetType().Name, property);
        }

        /// <summary>Reads a field (private ones of the form included).</summary>
        public static object Field(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(name, Instance | BindingFlags.DeclaredOnly);
                if (info != null)
                {
                    return info.GetValue(owner);
                }
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        public static object Call(object owner, string method, params object[] args)
        {
            return owner.GetType().GetMethod(method, Instance, null, Array.ConvertAll(args, a => a.GetType()), null).Invoke(owner, args);
        }

        /// <summary>Runs the action on the control's UI thread and waits for it.</summary>
        public static void OnUi(object control, Action action)
        {
            control.GetType().GetMethod("Invoke", new[] { typeof(Delegate) }).Invoke(control, new object[] { action });
        }

        public static T OnUi<T>(object control, Func<T> func)
        {
            T result = default(T);
            OnUi(control, () => { result = func(); });
            return result;
        }

        /// <summary>Posts the action to the control's UI thread (returns at once, e.g. before a dialog it opens ends).</summary>
        public static void Post(object control, Action action)
        {
            control.GetType().GetMethod("BeginInvoke", new[] { typeof(Delegate) }).Invoke(control, new object[] { action });
        }

        /// <summary>Clicks the button held in the form's field of that name.</summary>
        public static void Click(object form, string buttonField)
        {
            object button = Field(form, buttonField);
            Post(form, () => button.GetType().GetMethod("PerformClick").Invoke(button, null));
        }

        /// <summary>Sees whether a form of the program's type is shown within the time (polls often, for short-lived forms).</summary>
        public static bool SeesForm(string typeName, TimeSpan within)
        {
            Type type = ReportType(typeName);
            var watch = Stopwatch.StartNew();
            while (watch.Elapsed < within)
            {
                if (FindForm(type) != null)
                {
                    return true;
                }
                Thread.Sleep(5);
            }
            return false;
        }

        /// <summary>Waits for the file dialog (the form's OpenFileDialog/SaveFileDialog) to show, enters the path and accepts it.</summary>
        public static void AcceptFileDialog(object owner, object fileDialog, string path)
        {
            var watch = Stopwatch.StartNew();
            object dialogForm = null;
            while (watch.Elapsed < Timeout)
            {
                dialogForm = Field(fileDialog, "form");
                if (dialogForm != null && (bool)Get(dialogForm, "Visible"))
                {
                    break;
                }
                Thread.Sleep(100);
            }
            Thread.Sleep(500);
            OnUi(dialogForm, () =>
            {
                Set(Field(fileDialog, "fileNameComboBox"), "Text", path);
                WinForms.GetType("System.Windows.Forms.FileDialog").GetMethod("OnClickOpenSaveButton", Instance).Invoke(fileDialog, new object[] { null, EventArgs.Empty });
            });
        }

        /// <summary>Waits for a message box, closes it and returns its text.</summary>
        public static string CloseMessageBox(Task<int> main = null)
        {
            object box = WaitForForm("System.Windows.Forms.MessageBox+MessageBoxForm", main);
            string text = (string)Field(box, "msgbox_text");
            OnUi(box, () => Call(box, "Close"));
            return text;
        }

        /// <summary>Ends the program if a test left it running (closes its windows, dialogs first), so the next test can start it.</summary>
        public static void Finish(Task<int> main)
        {
            for (int round = 0; round < 15 && !main.Wait(TimeSpan.FromSeconds(2)); round++)
            {
                // Close the window opened last (a dialog before its owner).
                object last = null;
                foreach (object form in (IEnumerable)WinForms.GetType("System.Windows.Forms.Application").GetProperty("OpenForms").GetValue(null))
                {
                    if ((bool)Get(form, "Visible"))
                    {
                        last = form;
                    }
                }
                if (last != null)
                {
                    try
                    {
                        Post(last, () => Call(last, "Close"));
                    }
                    catch (Exception)
                    {
                        // the form is gone already
                    }
                }
            }
            Environment.ExitCode = 0;
        }

        /// <summary>The developer panel's reader of the exception in shared memory (ReportForm.ReadExceptionStream).</summary>
        public static string ReadExceptionStream(int pid)
        {
            object form = Activator.CreateInstance(ReportType("ReportForm"));
            try
            {
                return (string)form.GetType().GetMethod("ReadExceptionStream", Instance).Invoke(form, new object[] { pid });
            }
            finally
            {
                ((IDisposable)form).Dispose();
            }
        }
    }
}
