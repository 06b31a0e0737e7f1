/*
 * Turns the argument array into typed settings for a diagnostics run. The constructor runs Parse,
 * which matches each argument against the switch prefixes below, stores typed values in fields and
 * records matched switches in a Hashtable. CheckInvocation then falls back to the current process
 * when neither a /c: file nor a process id was given, and a default reason is filled in last. Any
 * exception while parsing sets a flag that makes IsValid false. Otherwise IsValid accepts only
 * certain combinations of process id, thread id, exception pointers and /c: file. Values are
 * read-only once construction ends.
 */
using System;
using System.IO;
using System.Collections;
using System.Globalization;
using System.Text;

using Siemens.Automation.Diagnostics;

namespace Siemens.Automation.Diagnostics {

    public sealed class CommandLineParameters {
        /// <summary>
        /// Every prefix ends in a colon, so none is the leading part of another: "/pe:x" does not
        /// start with "/p:", and "/rfo:x" does not start with "/r:". The order of the else-if chain
        /// in Parse therefore does not decide which switch matches.
        /// </summary>
        public const string CommandLineItemProcessId = "/p:";
        public const string CommandLineItemProcessExecutable = "/pe:";
        public const string CommandLineItemExceptionPointers = "/e:";
        public const string CommandLineItemThreadId = "/t:";
        public const string CommandLineItemReason = "/r:";
        public const string CommandLineItemAdrFile = "/c:";
        public const string CommandLineItemUICulture = "/l:";
        public const string CommandLineItemOutput = "/o:";
        public const string CommandLineItemGuid = "/g:";
        public const string CommandLineItemSilent = "/s:";
        public const string CommandLineItemReportFolder = "/rfo:";
        public const string CommandLineItemReportFileNameSend = "/rfi:";
        public const string CommandLineItemScreenNumber = "/scr:";

        /// <summary>
        /// Kept unchanged only so ToString can echo the raw arguments.
        /// </summary>
        private String[] m_Arguments;
        /// <summary>
        /// Keys are the prefix constants, such as "/p:", for known switches, or bare names such as
        /// "x" from the generic branch in Parse. A key seen twice makes Hashtable.Add throw, and
        /// Parse turns that into a parse error.
        /// </summary>
        private Hashtable m_CommandLineItems;

        private bool m_CreateGeneralReport = false;
        /// <summary>
        /// Used only to check /rfi: values. It includes both slashes and the colon, so the value
        /// must be a bare file name with no folder part.
        /// </summary>
        private char[] m_InvalidFileChars = new char[] { '<', '>', '|', '\\', '/', ':', ';', '*', '?' };
        /// <summary>
        /// For the process id, thread id and exception pointers, zero means "not given"; the Has...
        /// properties test against zero.
        /// </summary>
        private int m_ProcessId = 0;
        private int m_ThreadId = 0;
        private long m_ExceptionPointers = 0;
        private string m_Reason = null;
        private string m_ProcessExecutable = null;
        private string m_AdrFile = null;
        private string m_OutputPath = null;
        private int m_ScreenNumber = 0;

        private bool m_Silent = false;
        private bool m_HasSilentFlag = false;

        private bool m_HasGuid = false;
        private Guid m_Guid = Guid.Empty;

        private string m_ReportFolder;
        private bool m_HasReportFolder = false;
        private string m_ReportFileNameSend;
        private bool m_HasReportFileNameSend = false;

        /// <summary>
        /// Stays the installed UI culture unless /l: names a culture that CreateSpecificCulture
        /// accepts.
        /// </summary>
        private CultureInfo m_UiCulture = CultureInfo.InstalledUICulture;

        /// <summary>
        /// Set when Parse catches any exception, or when a /rfo: or /rfi: value holds forbidden
        /// characters; it forces IsValid to false.
        /// </summary>
        private bool m_ParseError = false;

        public int ProcessId
        {
            get
            {
                return m_ProcessId;
            }
        }

        public bool HasProcessId
        {
            get
            {
                // An explicit "/p:0" counts as absent. CheckInvocation then replaces it with the
                // current process id unless a /c: file was given.
                return m_ProcessId != 0 ? true : false;
            }
        }

        public String ProcessExecutable
        {
            get
            {
                return m_ProcessExecutable;
            }
        }

        public bool HasProcessExecutable
        {
            get
            {
                bool hasProcExe = false;
                // An empty string counts the same as no value.
                if ((m_ProcessExecutable != null) && (m_ProcessExecutable.Length > 0))
                {
                    hasProcExe = true;
                }

                return hasProcExe;
            }
        }

        public int ThreadId
        {
            get
            {
                return m_ThreadId;
            }
        }

        public bool HasThreadId
        {
            get
            {
                return m_ThreadId != 0 ? true : false;
            }
        }

        public long ExceptionPointers
        {
            get
            {
                return m_ExceptionPointers;
            }
        }

        public bool HasExceptionPointers
        {
            get
            {
                return m_ExceptionPointers != 0 ? true : false;
            }
        }

        public String Reason
        {
            get
            {
                return m_Reason;
            }
        }

        public bool HasReason
        {
            get
            {
                bool hasReason = false;
                if ((m_Reason != null) && (m_Reason.Length > 0))
                {
                    hasReason = true;
                }

                return hasReason;
            }
        }

        public String AdrFile
        {
            get
            {
                return m_AdrFile;
            }
        }

        public bool HasAdrFile
        {
            get
            {
                bool hasAdrFile = false;
                if ((m_AdrFile != null) && (m_AdrFile.Length > 0))
                {
                    hasAdrFile = true;
                }

                return hasAdrFile;
            }
        }

        public String OutputPath
        {
            get
            {
                return m_OutputPath;
            }
        }

        public bool HasOutput
        {
            get
            {
                bool hasOutput = false;
                if ((m_OutputPath != null) && (m_OutputPath.Length > 0))
                {
                    hasOutput = true;
                }

                return hasOutput;
            }
        }

        public bool Silent
        {
            get
            {
                return m_Silent;
            }
        }

        public bool HasSilentFlag
        {
            get
            {
                return m_HasSilentFlag;
            }
        }

        public Guid Guid
        {
            get
            {
                return m_Guid;
            }
        }

        public bool HasGuid
        {
            get
            {
                return m_HasGuid;
            }
        }

        public string ReportFolder
        {
            get
            {
                return m_ReportFolder;
            }
        }

        public bool HasReportFolder
        {
            get
            {
                return m_HasReportFolder;
            }
        }

        public string ReportFileNameSend
        {
            get
            {
                return m_ReportFileNameSend;
            }
        }

        public bool HasReportFileNameSend
        {
            get
            {
                return m_HasReportFileNameSend;
            }
        }

        public CultureInfo UICulture
        {
            get
            {
                return m_UiCulture;
            }
        }
        public bool CreateGeneralReport
        {
            get
            {
                return m_CreateGeneralReport;
            }
        }

        public IDictionary CommandLineItems
        {
            get
            {
                return m_CommandLineItems;
            }
        }

        public bool IsValid
        {
            get
            {
                // A parse error overrides every combination checked below.
                if (m_ParseError)
                {
                    return false;
                }

                bool isValid = false;

                // Accepts a full set of process id, thread id and exception pointers.
                if (
                    this.HasProcessId
                    && this.HasThreadId
                    && this.HasExceptionPointers
                    )
                {
                    isValid = true;
                }

                // Accepts a process id given with neither a thread id nor exception pointers. With
                // "/p:1234" alone this holds. "/p:1234 /t:7" matches neither this case nor the one
                // above, so it stays invalid unless a /c: file is present.
                if (
                    this.HasProcessId
                    && !this.HasThreadId
                    && !this.HasExceptionPointers
                    )
                {
                    isValid = true;
                }
                // A non-empty /c: file makes the parameters acceptable whatever the other ids are.
                if (
                    this.HasAdrFile
                    )
                {
                    isValid = true;
                }
                // These final checks can only turn a result to false, so they take priority over
                // the accepting cases above.
                if (HasGuid && m_Guid == Guid.Empty)
                {
                    isValid = false;
                }

                if (HasReportFolder && ReportFolder == null)
                {
                    isValid = false;
                }

                if (HasReportFileNameSend && ReportFileNameSend == null)
                {
                    isValid = false;
                }

                return isValid;
            }
        }

        public System.Globalization.CultureInfo CurrentUICulture
        {
            get
            {
                // Returns the same culture object as UICulture.
                return m_UiCulture;
            }
        }

        /// <summary>
        /// The order matters. Parse fills the fields, CheckInvocation reads HasAdrFile and
        /// HasProcessId, and the default reason depends on CreateGeneralReport, which only
        /// CheckInvocation sets.
        /// </summary>
        public CommandLineParameters(string[] args)
        {
            m_CommandLineItems = new Hashtable();
            m_Arguments = args;
            Parse(args);

            CheckInvocation();

            // A "/r:" switch with an empty value leaves m_Reason as an empty string, so HasReason
            // is false and a default still replaces it.
            if (!HasReason)
            {
                if (CreateGeneralReport)
                {
                    m_Reason = "General system report";
                }
                else
                {
                    m_Reason = "Default";
                }
            }
        }

        /// <summary>
        /// Looks a name up in the table built by Parse. The name must match a stored key exactly,
        /// e.g. "/p:" for a known switch or "x" for "/x:1". Returns null when the key is absent, an
        /// empty string when the stored value is null, and otherwise the value's ToString, so a /g:
        /// entry comes back as the Guid's text.
        /// </summary>
        public string GetCommandLineItem(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name", "Object value is null!");
            }

            if (name.Length == 0)
            {
                throw new ArgumentException("An empty string is not a valid name!", "name");
            }

            string value = null;

            if (m_CommandLineItems != null && m_CommandLineItems.ContainsKey(name))
            {
                value = String.Empty;
                if (m_CommandLineItems[name] != null)
                {
                    value = m_CommandLineItems[name].ToString();
                }
            }

            return value;
        }

        private void CheckInvocation()
        {
            // With no arguments at all, this gives the current process id, so IsValid's
            // process-only case holds and the reason becomes the general-report text.
            if (!this.HasAdrFile && !this.HasProcessId)
            {
                System.Diagnostics.Process process = System.Diagnostics.Process.GetCurrentProcess();
                m_ProcessId = process.Id;
                m_CreateGeneralReport = true;
            }
        }

        private void Parse(string[] args)
        {
            // One try block wraps the whole loop, so the first exception also stops the remaining
            // arguments from being read.
            try
            {
                if (args != null)
                {
                    foreach (string arg in args)
                    {
                        if (arg.StartsWith(CommandLineParameters.CommandLineItemProcessId))
                        {
                            // A second "/p:" argument makes the Add inside CheckAndAddArgument
                            // throw, which the catch below turns into a parse error.
                            this.CheckAndAddArgument(arg, CommandLineParameters.CommandLineItemProcessId, ref m_ProcessId);
                        }

                        else if (arg.StartsWith(CommandLineParameters.CommandLineItemProcessExecutable))
                        {
                            // A bare prefix with no value is skipped, so the field stays null.
                            if (false == arg.Equals(CommandLineParameters.CommandLineItemProcessExecutable, StringComparison.InvariantCulture))
                            {
                                m_ProcessExecutable = arg.Substring(CommandLineParameters.CommandLineItemProcessExecutable.Length);
                                if (m_ProcessExecutable.Length > 0)
                                {
                                    // A relative path is resolved against the current working
                                    // directory, e.g. "app.exe" becomes a full path under that
                                    // folder.
                                    if (false == Path.IsPathRooted(m_ProcessExecutable))
                                    {
                                        m_ProcessExecutable = Path.GetFullPath(m_ProcessExecutable);
                                    }

                                    m_CommandLineItems.Add(CommandLineParameters.CommandLineItemProcessExecutable, m_ProcessExecutable);
                                }
                            }
                        }
                        else if (arg.StartsWith(CommandLineParameters.CommandLineItemReportFolder))
                        {
                            if (false == arg.Equals(CommandLineParameters.CommandLineItemReportFolder, StringComparison.InvariantCulture))
                            {
                                m_ReportFolder = arg.Substring(CommandLineParameters.CommandLineItemReportFolder.Length);
                                // Forbidden path characters flag an error, but the value is still
                                // resolved and stored. GetFullPath may also throw for some inputs,
                                // and the outer catch handles that.
                                int index = m_ReportFolder.IndexOfAny(Path.GetInvalidPathChars());
                                if (index != -1)
                                {
                                    m_ParseError = true;
                                }
                                if (m_ReportFolder.Length == 0)
                                {
                                    m_ParseError = true;
                                }
                                else
                                {
                                    if (Path.IsPathRooted(m_ReportFolder) == false)
                                    {
                                        m_ReportFolder = Path.GetFullPath(m_ReportFolder);
                                    }

                                    m_HasReportFolder = true;
                                    m_CommandLineItems.Add(CommandLineParameters.CommandLineItemReportFolder, m_ReportFolder);
                                }
                            }
                        }
                        else if (arg.StartsWith(CommandLineParameters.CommandLineItemReportFileNameSend))
                        {
                            if (false == arg.Equals(CommandLineParameters.CommandLineItemReportFileNameSend, StringComparison.InvariantCulture))
                            {
                                m_ReportFileNameSend = arg.Substring(CommandLineParameters.CommandLineItemReportFileNameSend.Length);
                                // The file name is checked against the local character set rather
                                // than the platform's path characters. A hit flags an error but
                                // does not stop the value being stored.
                                int index = m_ReportFileNameSend.IndexOfAny(m_InvalidFileChars);
                                if (index != -1)
                                {
                                    m_ParseError = true;
                                }
                                if (m_ReportFileNameSend.Length > 0)
                                {
                                    m_HasReportFileNameSend = true;
                                    m_CommandLineItems.Add(CommandLineParameters.CommandLineItemReportFileNameSend, m_ReportFileNameSend);
                                }
                            }
                        }
                        else if (arg.StartsWith(CommandLineParameters.CommandLineItemThreadId))
                        {
                            // Thread ids are parsed as 32-bit values, exception pointers below as
                            // 64-bit.
                            this.CheckAndAddArgument(arg, CommandLineParameters.CommandLineItemThreadId, ref m_ThreadId);
                        }

                        else if (arg.StartsWith(CommandLineParameters.CommandLineItemExceptionPointers))
                        {
                            // Only decimal text parses. A hex form such as "0x1F" fails and leaves
                            // the pointer value at zero without any error.
                            this.CheckAndAddArgument64(arg, CommandLineParameters.CommandLineItemExceptionPointers, ref m_ExceptionPointers);
                        }

                        else if (arg.StartsWith(CommandLineParameters.CommandLineItemOutput))
                        {
                            // Replace removes every occurrence of "/o:" in the argument, not only
                            // the leading one. There is no empty check here, so "/o:" stores an
                            // empty path and HasOutput stays false.
                            m_OutputPath = arg.Replace(CommandLineParameters.CommandLineItemOutput, "");
                            m_CommandLineItems.Add(CommandLineParameters.CommandLineItemOutput, m_OutputPath);
                        }

                        else if (arg.StartsWith(CommandLineParameters.CommandLineItemGuid))
                        {
                            if (false == arg.Equals(CommandLineParameters.CommandLineItemGuid, StringComparison.InvariantCulture))
                            {
                                string guidStr = arg.Substring(CommandLineParameters.CommandLineItemGuid.Length);
                                if (guidStr.Length > 0)
                                {
                                    // The flag is set before the text is parsed. If the Guid
                                    // constructor throws a FormatException, the outer catch sets
                                    // the parse error anyway.
                                    m_HasGuid = true;
                                    m_Guid = new Guid(guidStr);
                                    m_CommandLineItems.Add(CommandLineParameters.CommandLineItemGuid, m_Guid);
                                }
                            }
                        }

                        else if (arg.StartsWith(CommandLineParameters.CommandLineItemSilent))
                        {
                            String prefix = CommandLineParameters.CommandLineItemSilent;
                            if (false == arg.Equals(prefix, StringComparison.InvariantCulture))
                            {
                                prefix = arg.Substring(prefix.Length);
                                if (prefix.Length > 0)
                                {
                                    m_HasSilentFlag = true;
                                    // Boolean.Parse accepts only "true" or "false" in any letter
                                    // case. Any other text throws and becomes a parse error.
                                    m_Silent = Boolean.Parse(prefix);
                                    m_CommandLineItems.Add(CommandLineParameters.CommandLineItemSilent, m_Silent);
                                }
                            }
                        }

                        else if (arg.StartsWith(CommandLineParameters.CommandLineItemReason))
                        {
                            if (false == arg.Equals(CommandLineParameters.CommandLineItemReason, StringComparison.InvariantCulture))
                            {
                                m_Reason = arg.Substring(CommandLineParameters.CommandLineItemReason.Length);
                                if (m_Reason.Length > 0)
                                {
                                    m_CommandLineItems.Add(CommandLineParameters.CommandLineItemReason, m_Reason);
                                }
                            }
                        }

                        else if (arg.StartsWith(CommandLineParameters.CommandLineItemAdrFile))
                        {
                            if (false == arg.Equals(CommandLineParameters.CommandLineItemAdrFile, StringComparison.InvariantCulture))
                            {
                                m_AdrFile = arg.Substring(CommandLineParameters.CommandLineItemAdrFile.Length);
                                if (m_AdrFile.Length > 0)
                                {
                                    if (false == Path.IsPathRooted(m_AdrFile))
                                    {
                                        m_AdrFile = Path.GetFullPath(m_AdrFile);
                                    }

                                    m_CommandLineItems.Add(CommandLineParameters.CommandLineItemAdrFile, m_AdrFile);
                                }
                            }
                        }

                        else if (arg.StartsWith(CommandLineItemUICulture))
                        {
                            if (false == arg.Equals(CommandLineParameters.CommandLineItemUICulture, StringComparison.InvariantCulture))
                            {
                                String culture = arg.Substring(CommandLineParameters.CommandLineItemUICulture.Length);
                                if (culture.Length > 0)
                                {
                                    CultureInfo ci = null;
                                    try
                                    {
                                        // An unknown culture name ends in one of the argument
                                        // exceptions caught here. The installed culture is then
                                        // kept, but the raw name is still recorded below.
                                        ci = CultureInfo.CreateSpecificCulture(culture);
                                    }
                                    catch (ArgumentNullException)
                                    {
                                        ci = null;
                                    }
                                    catch (ArgumentException)
                                    {
                                        ci = null;
                                    }

                                    if (ci != null)
                                    {
                                        m_UiCulture = ci;
                                    }

                                    m_CommandLineItems.Add(CommandLineParameters.CommandLineItemUICulture, culture);
                                }
                            }
                        }
                        // This is a plain if, not else-if, so every argument reaches this test.
                        // Any argument that is not /scr: then falls to the generic branch below,
                        // even if a case above already handled it. For example, "/p:42" is stored
                        // both under "/p:" and under "p".
                        if (arg.StartsWith(CommandLineItemScreenNumber))
                        {
                            String prefix = CommandLineItemScreenNumber;
                            if (false == arg.Equals(prefix, StringComparison.InvariantCulture))
                            {
                                prefix = arg.Substring(prefix.Length);
                                if (prefix.Length > 0)
                                {
                                    int screenNumber = 0;
                                    // Text that does not parse gives 0, with no parse error.
                                    Int32.TryParse(prefix, out screenNumber);
                                    m_ScreenNumber = screenNumber;
                                    m_CommandLineItems.Add(CommandLineParameters.CommandLineItemScreenNumber, m_ScreenNumber);
                                }
                            }
                        }
                        else if (('/' == arg[0]) && (arg.Length >= 3))
                        {
                            int index = arg.IndexOfAny(new char[] { ':' });
                            // The value index >= 2 requires at least one character of name between
                            // the slash and the colon. "/:x" is skipped, and "/x:" stores "x" with
                            // an empty value.
                            if (index >= 2)
                            {
                                if (index + 1 == arg.Length)
                                {
                                    m_CommandLineItems.Add(arg.Substring(1, index - 1), String.Empty);
                                }
                                else
                                {
                                    m_CommandLineItems.Add(arg.Substring(1, index - 1), arg.Substring(index + 1));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                m_ParseError = true;
            }
        }

        /// <summary>
        /// Parses the text after the prefix. On failure, it leaves the target field unchanged and
        /// adds nothing, with no parse error. For example, "/p:abc" keeps the process id at 0,
        /// although the generic branch in Parse still records "p" as "abc".
        /// </summary>
        private void CheckAndAddArgument(string arg, string check, ref int store)
        {
            bool ok = true;
            string value = arg.Substring(check.Length);
            int val = 0;

            try
            {
                // With the invariant culture and default integer style, surrounding whitespace and
                // a leading sign are allowed, so "/p:-5" yields -5. An out-of-range number fails
                // like any other bad text.
                val = Int32.Parse(value, CultureInfo.InvariantCulture);
            }
            catch
            {
                ok = false;
            }
            if (ok)
            {
                // The table gets the raw text after the prefix, not the parsed number, and the Add
                // sits outside the try, so a duplicate key still reaches Parse's catch.
                this.m_CommandLineItems.Add(check, arg.Substring(check.Length));
                store = val;
            }
        }

        /// <summary>
        /// Same steps as CheckAndAddArgument, but with a 64-bit parse so pointer-sized values fit.
        /// </summary>
        private void CheckAndAddArgument64(string arg, string check, ref long store)
        {
            bool ok = true;
            string value = arg.Substring(check.Length);
            long val = 0;

            try
            {
                val = Int64.Parse(value, CultureInfo.InvariantCulture);
            }
            catch
            {
                ok = false;
            }

            if (ok)
            {
                this.m_CommandLineItems.Add(check, arg.Substring(check.Length));
                store = val;
            }
        }

        /// <summary>
        /// Rebuilds the command line from the stored arguments, each followed by a space, so the
        /// result ends with a trailing space. Null arguments give an empty string.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            if (m_Arguments != null)
            {
                foreach (string arg in m_Arguments)
                {
                    sb.Append(arg);
                    sb.Append(" ");
                }
            }

            return sb.ToString();
        }
    }
}
