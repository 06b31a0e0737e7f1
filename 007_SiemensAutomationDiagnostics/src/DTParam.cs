using System.Runtime.InteropServices;

namespace Siemens.Automation.Diagnostics
{
    /// <summary>
    /// internal client communicate argument
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 12)]
    public class BaseCmd
    {
        /// <summary>
        /// command code
        /// </summary>
        [FieldOffset(0)]
        [MarshalAs(UnmanagedType.I4)]
        internal CommandCode m_CmdCode;

        /// <summary>
        /// process id
        /// </summary>
        [FieldOffset(4)]
        [MarshalAs(UnmanagedType.I4)]
        int m_Pid;

        /// <summary>
        /// Sequence number
        /// </summary>
        [FieldOffset(8)]
        [MarshalAs(UnmanagedType.I4)]
        int m_SequenceNumber;
        /// <summary>
        /// Class BaseCmd, default constructor, set the member value CmdCode to Empty
        /// </summary>
        public BaseCmd()
        {
            // Every command record is 12 bytes: the command code at offset 0, the process id at 4
            // and the sequence number at 8. The code starts as Empty, and each derived constructor
            // runs after this one and overwrites it.
            m_CmdCode = CommandCode.Empty;
        }

        /// <summary>
        /// Gets or sets the value of ProcessId
        /// </summary>
        public int ProcessId
        {
            get
            {
                return m_Pid;
            }
            set
            {
                m_Pid = value;
            }
        }

        /// <summary>
        /// Gets the value of CommandCode
        /// </summary>
        public CommandCode CommandCode
        {
            // There is no setter, so the code is fixed by which concrete class is built.
            get
            {
                return m_CmdCode;
            }
        }
        /// <summary>
        /// Gets or sets the value of sequence number.
        /// </summary>
        public int SequenceNumber
        {
            get
            {
                return m_SequenceNumber;
            }
            set
            {
                m_SequenceNumber = value;
            }
        }
    }
    /// <summary>
    /// internal client communicate argument
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 12)]
    public class EmptyCmd : BaseCmd
    {
        /// <summary>
        /// initialize EmptyCmd
        /// 
        /// Member Value CommandCode refer to Empty
        /// </summary>
        public EmptyCmd()
        {
            m_CmdCode = CommandCode.Empty;
        }
    }
    /// <summary>
    /// internal client communicate argument
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 12)]
    public class InitCmd : BaseCmd
    {
        /// <summary>
        /// initialize InitCmd
        /// 
        /// Member value CommandCode refer to Init
        /// </summary>
        public InitCmd()
        {
            // Like every command class except ReportCmd, this adds no fields and keeps Size = 12,
            // so these records differ only in the code at offset 0.
            m_CmdCode = CommandCode.Init;
        }
    }
    /// <summary>
    /// internal client communicate argument
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 12)]
    public class StartMonitorCmd : BaseCmd
    {
        /// <summary>
        /// initialize StartMonitorCmd
        /// 
        /// Member Value CommandCode refer to StartMonitor
        /// </summary>
        public StartMonitorCmd()
        {
            m_CmdCode = CommandCode.StartMonitor;
        }
    }
    /// <summary>
    /// internal client communicate argument
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 12)]
    public class EndMonitorCmd : BaseCmd
    {
        /// <summary>
        /// initialize EndMonitorCmd
        /// 
        /// Member Value CommandCode refer to EndMonitor
        /// </summary>
        public EndMonitorCmd()
        {
            m_CmdCode = CommandCode.EndMonitor;
        }
    }
    /// <summary>
    /// internal client communicate argument
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 12)]
    public class ResetCmd : BaseCmd
    {
        /// <summary>
        /// initialize ResetCmd
        /// 
        /// Member Value CommandCode refer to Reset
        /// </summary>
        public ResetCmd()
        {
            m_CmdCode = CommandCode.Reset;
        }
    }
    /// <summary>
    /// internal client communicate argument
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 12)]
    public class ReleaseCmd : BaseCmd
    {
        /// <summary>
        /// initialize ReleaseCmd
        /// 
        /// Member Value CommandCode refer to Release
        /// </summary>
        public ReleaseCmd()
        {
            m_CmdCode = CommandCode.Release;
        }
    }
    /// <summary>
    /// internal client communicate argument
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Portability", "CA1900:ValueTypeFieldsShouldBePortable", MessageId = "m_FileName", Justification = "See code comment")]
    public class ReportCmd : BaseCmd
    {
        /// <summary>
        /// The file name is marshalled as a fixed buffer of 256 characters. Unlike the other
        /// commands, this class declares no Size, so its record is not limited to 12 bytes.
        /// </summary>
        [FieldOffset(4)]
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        string m_FileName;

        /// <summary>
        /// initialize ReportCmd
        /// 
        /// Member Value CommandCode refer to Report
        /// </summary>
        public ReportCmd()
        {
            // Without a name, FileName stays null.
            m_CmdCode = CommandCode.Report;
        }
        /// <summary>
        /// initialize ReportCmd
        /// 
        /// Member Value CommandCode refer to Report with file name
        /// </summary>
        public ReportCmd(string fileName)
        {
            m_CmdCode = CommandCode.Report;
            // The name is stored exactly as given and is not checked here.
            m_FileName = fileName;
        }
        /// <summary>
        /// Gets the value of FileName
        /// </summary>
        public string FileName
        {
            get
            {
                return m_FileName;
            }
        }
    }



    /// <summary>
    /// internal client communicate response base class
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 12)]
    public class ResponseBase
    {
        /// <summary>
        /// Result of command handling, 0 successful, others failed
        /// </summary>
        [FieldOffset(0)]
        [MarshalAs(UnmanagedType.I4)]
        int m_Result;
        /// <summary>
        /// process id
        /// </summary>
        [FieldOffset(4)]
        [MarshalAs(UnmanagedType.I4)]
        int m_Pid;

        /// <summary>
        /// Sequence number
        /// </summary>
        [FieldOffset(8)]
        [MarshalAs(UnmanagedType.I4)]
        int m_SequenceNumber;
        /// <summary>
        /// Constructor, initialize Result with a failure value; after the server
        /// has handled the command, the client should check whether Result has
        /// changed before going on.
        /// </summary>
        public ResponseBase()
        {
            // A response has the same 12-byte layout as a command, with the result where a command
            // has its code. Any nonzero value means failure, so a record that was never filled in
            // reads as failed.
            m_Result = 1;
        }

        /// <summary>
        /// Gets or sets the value of Result
        /// </summary>
        public int Result
        {
            get
            {
                return m_Result;
            }
            set
            {
                m_Result = value;
            }
        }

        /// <summary>
        /// Gets or sets the value of ProcessId
        /// </summary>
        public int ProcessId
        {
            get
            {
                return m_Pid;
            }
            set
            {
                m_Pid = value;
            }
        }
        /// <summary>
        /// Gets or sets the value of sequence number.
        /// </summary>
        public int SequenceNumber
        {
            get
            {
                return m_SequenceNumber;
            }
            set
            {
                m_SequenceNumber = value;
            }
        }
    }
}
