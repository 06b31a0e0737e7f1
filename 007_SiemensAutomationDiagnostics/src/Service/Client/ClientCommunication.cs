#define CODE_ANALYSIS

using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace Siemens.Automation.Diagnostics.Service.Client {
  #region Class ClientCommunication
  /// <summary>
  /// Sends commands to the diagnostics service via shared memory.
  /// </summary>
  public sealed class ClientCommunication: System.IDisposable
  {
    #region Constants and defaults
    /// <summary>
    /// Default number of retries a send operation should have.
    /// </summary>
    public const int DefaultNumberOfRetriesForSend = 0;
    /// <summary>
    /// Minimum number of retries a send operation can have.
    /// </summary>
    public const int MinNumberOfRetriesForSend = 0;
    /// <summary>
    /// Maximum number of retries a send operation can have.
    /// </summary>
    public const int MaxNumberOfRetriesForSend = 5;
    /// <summary>
    /// Timeout default value for the mutex.
    /// </summary>
    public const int DefaultMutexTimeout = 20000;
    /// <summary>
    /// Timeout default value for the response from the service.
    /// </summary>
    public const int DefaultResponseTimeout = 20000;
    #endregion Constants and defaults

    #region Construction, destruction, initialization and handle access
    private ClientCommunication() {
      // Every connect step may fail on its own and leave its handle null or invalid; IsValid
      // checks all of them afterwards.
      ConnectToSharedMemory();
      ConnectToMutex();
      ConnectToSignals();
    }

    /// <summary>
    /// Creates this instance.
    /// </summary>
    /// <returns>The client instance or <c>null</c> if the service cannot be reached.</returns>
    [SuppressMessage("Siemens.Design", "DES1002:FieldStaticUsedOutsideStaticConstructor")]
    public static ClientCommunication Create() {
      // A single shared client per process, reused across calls and not synchronized between
      // threads.
      if (s_ClientCom == null) {
        s_ClientCom = new ClientCommunication();
      }
      if (!s_ClientCom.IsValid()) {
        // Disposing also clears s_ClientCom, so a later Create tries to connect again.
        s_ClientCom.Dispose();
        s_ClientCom = null;
      }
      return s_ClientCom;
    }
    #endregion Construction, destruction

    #region Properties
    /// <summary>
    /// Gets the timeout value for waits of the server mutex, in milliseconds.
	/// Setting a value to -1 makes the client wait forever on this action.
    /// </summary>
    public int MutexTimeout {
      get {
        return m_MutexTimeout;
      }
      set {
        // -1 stands for an infinite wait; any other negative value is rejected.
        if (-1 > value) {
          throw new ArgumentOutOfRangeException("value", "New timeout value must not be smaller than -1 (Infinite)");
        }
        m_MutexTimeout = value;
      }
    }
    /// <summary>
    /// Gets the timeout value for waits of the response, in milliseconds  
	/// Setting a value to -1 makes the client wait forever on this action.
    /// </summary>
    public int ResponseTimeout {
      get {
        return m_ResponseTimeout;
      }
      set {
        if (-1 > value) {
          throw new ArgumentOutOfRangeException("value", "New timeout value must not be smaller than -1 (Infinite)");
        }
        m_ResponseTimeout = value;
      }
    }
    /// <summary>
    /// Gets the number of retries a send operation should have.
    /// </summary>
    public int NumberOfRetries {
      get {
        return m_NumberOfRetries;
      }
      set {
        if (value < MinNumberOfRetriesForSend) {
          throw new ArgumentOutOfRangeException("value", "Smaller than minimum value allowed");
        }
        if (value > MaxNumberOfRetriesForSend) {
          throw new ArgumentOutOfRangeException("value", "Exceeds maximum value allowed");
        }
        m_NumberOfRetries = value;
      }
    }

    /// <summary>
    /// Gets the last error code.
    /// </summary>
    public ErrorCode LastError {
      get {
        return m_LastError;
      }
    }
    #endregion Properties

    #region Operation
    /// <summary>
    /// Implements the init command.
    /// </summary>
    /// <returns>If the command succeeded.</returns>
    public bool Init() {
      if (!IsValid()) {
        return false;
      }

      return WriteCommand(new InitCmd());
    }

    /// <summary>
    /// Implements the release command.
    /// </summary>
    /// <returns>If the command succeeded.</returns>
    public bool Release() {
      if (!IsValid()) {
        return false;
      }

      return WriteCommand(new ReleaseCmd());
    }

    /// <summary>
    /// Implements the reset command.
    /// </summary>
    /// <returns>If the command succeeded.</returns>
    public bool Reset() {
      if (!IsValid()) {
        return false;
      }

      return WriteCommand(new ResetCmd());
    }

    /// <summary>
    /// Implements the start monitor command.
    /// </summary>
    /// <returns>If the command succeeded.</returns>
    public bool StartMonitor() {
      if (!IsValid()) {
        return false;
      }

      return WriteCommand(new StartMonitorCmd());
    }

    /// <summary>
    /// Implements the end monitor command.
    /// </summary>
    /// <returns>If the command succeeded.</returns>
    public bool StopMonitor() {
      if (!IsValid()) {
        return false;
      }

      return WriteCommand(new EndMonitorCmd());
    }


    /// <summary>
    /// Implements the report command.
    /// </summary>
    /// <param name="folderPath">The folder path.</param>
    /// <returns>If the command succeeded.</returns>
    public bool Report(string folderPath) {
      if (!IsValid()) {
        return false;
      }

      return WriteCommand(new ReportCmd(folderPath));
    }

    /// <summary>
    /// Implements the report command for a specific process.
    /// </summary>
    /// <param name="pid">process Id of an org process.</param>
    /// <param name="folderPath">The folder path.</param>
    /// <returns>If the command succeeded.</returns>
    public bool ReportForProcess(int pid, string folderPath) {
      if (!IsValid()) {
        return false;
      }

      if (pid == 0) {
        // A pid of 0 would be replaced by this process's id in InternalWriteCommand, so it is
        // refused here.
        return false; // calling from own process
      }

      ReportCmd cmd = new ReportCmd(folderPath);
      cmd.ProcessId = pid;
      return WriteCommand(cmd);
    }
    #endregion Operation

    #region Implementation of IDisposable

    /// <summary>
    /// Disposes this instance.
    /// </summary>
    [SuppressMessage("Siemens.Design", "DES1002:FieldStaticUsedOutsideStaticConstructor")]
    public void Dispose() {
      if (m_MemoryMappedViewHandle != null && !m_MemoryMappedViewHandle.IsClosed) {
        m_MemoryMappedViewHandle.Close();
        m_MemoryMappedViewHandle = null;
      }
      if (m_MemoryMappedFileHandle != null && !m_MemoryMappedFileHandle.IsClosed) {
        m_MemoryMappedFileHandle.Close();
        m_MemoryMappedFileHandle = null;
      }
      if (m_Mutex != null) {
        m_Mutex.Close();
        m_Mutex = null;
      }
      if (m_ManualResetEventStart != null) {
        m_ManualResetEventStart.Close();
        m_ManualResetEventStart = null;
      }
      if (m_ManualResetEventEnd != null) {
        m_ManualResetEventEnd.Close();
        m_ManualResetEventEnd = null;
      }

      // Disposing any instance clears the shared singleton slot.
      s_ClientCom = null;
      GC.KeepAlive(this);
    }
    #endregion Implementation of IDisposable

    private void ConnectToSharedMemory() {
      // closing the handle is done in Dispose()
      m_MemoryMappedFileHandle = UnsafeNativeMethods.OpenFileMapping(UnsafeNativeMethods.FILE_MAP_READ | UnsafeNativeMethods.FILE_MAP_WRITE, false, SharedMemoryCom.SharedMemoryName);
      // The view is mapped only when the mapping opened, so m_MemoryMappedViewHandle stays null on
      // failure.
      if (!m_MemoryMappedFileHandle.IsInvalid) {
        m_MemoryMappedViewHandle = UnsafeNativeMethods.MapViewOfFile(m_MemoryMappedFileHandle, UnsafeNativeMethods.FILE_MAP_ALL_ACCESS, 0, 0, 0);
      }
    }

    private void ConnectToMutex() {
      // closing the handle is done in Dispose()
      SafeWaitHandle handle = UnsafeNativeMethods.OpenMutex(UnsafeNativeMethods.SYNCHRONIZE | UnsafeNativeMethods.MUTEX_MODIFY_STATE, false, SharedMemoryCom.SharedMutexName);
      if (!handle.IsInvalid) {
        // Wraps the native handle that was opened; a Mutex is built first only to receive that
        // handle.
        m_Mutex = new Mutex();
        m_Mutex.SafeWaitHandle = handle;
      }
    }

    private void ConnectToSignals() {
      // closing the handles is done in Dispose()
      SafeWaitHandle dataReadyHandle = UnsafeNativeMethods.OpenEvent(UnsafeNativeMethods.EVENT_MODIFY_STATE | UnsafeNativeMethods.SYNCHRONIZE, false, SharedMemoryCom.SharedEventDataReadyName);
      if (!dataReadyHandle.IsInvalid) {
        m_ManualResetEventStart = new ManualResetEvent(false);
        m_ManualResetEventStart.SafeWaitHandle = dataReadyHandle;
      }

      SafeWaitHandle cmdExecutedHandle = UnsafeNativeMethods.OpenEvent(UnsafeNativeMethods.EVENT_MODIFY_STATE | UnsafeNativeMethods.SYNCHRONIZE, false, SharedMemoryCom.SharedEventCmdExecutedName);
      if (!cmdExecutedHandle.IsInvalid) {
        m_ManualResetEventEnd = new ManualResetEvent(false);
        m_ManualResetEventEnd.SafeWaitHandle = cmdExecutedHandle;
      }
    }

    private bool IsValid() {
      // If the mapping opened but the view did not, the view handle may be null and this check
      // would throw.
      if (m_Mutex != null && m_ManualResetEventEnd != null && m_ManualResetEventStart != null && !m_MemoryMappedFileHandle.IsInvalid && !m_MemoryMappedViewHandle.IsInvalid) {
        return true;
      }

      GC.KeepAlive(this);
      return false;
    }

    private bool WriteCommand(BaseCmd command) {
      bool ok = InternalWriteCommand(command);

      if (!ok) {
        // NumberOfRetries counts extra attempts, so a value of 2 means at most 3 sends.
        for (int trials = 0; trials < m_NumberOfRetries; trials++) {
          ok = InternalWriteCommand(command);
          if (ok) {
            break;
          }
        }
      }

      return ok;
    }

    private bool InternalWriteCommand(BaseCmd command) {
      bool accessMutexSucceeded = false;
      bool done = false;
      bool success = false;
      ResponseBase response = new ResponseBase();

      m_LastError = ErrorCode.Success;
      try {
        // The mutex keeps each command and response exchange in the single shared buffer exclusive
        // between client processes.
        try {
          accessMutexSucceeded = m_Mutex.WaitOne(m_MutexTimeout, false);
        } catch (AbandonedMutexException) {
          // The previous owner ended without releasing it; this thread now owns the mutex.
          accessMutexSucceeded = true;
        }
        if (accessMutexSucceeded) {
          try {
            // Update command with a unique id
            m_CurrentSequenceNumber++;
            // Wrapping past int.MaxValue goes to 1, so 0 and negative values are never used as
            // sequence numbers.
            if (m_CurrentSequenceNumber <= 0) {
              m_CurrentSequenceNumber = 1;
            }
            command.SequenceNumber = m_CurrentSequenceNumber;
            if (command.ProcessId == 0) {
              command.ProcessId = s_ProcessId;
            }

            // The command is written over the start of the shared view; the service answers in the
            // same buffer.
            Marshal.StructureToPtr(command, m_MemoryMappedViewHandle.DangerousGetHandle(), false);
            // End is reset before Start is set, so a leftover signal cannot pass for this
            // command's reply.
            m_ManualResetEventEnd.Reset();
            m_ManualResetEventStart.Set();

            try {
              if (m_ManualResetEventEnd.WaitOne(m_ResponseTimeout, false)) {
                // We have a valid response
                try {
                  Marshal.PtrToStructure(m_MemoryMappedViewHandle.DangerousGetHandle(), response);
                  done = true;
                } catch (Exception x) {
                  m_LastError = ErrorCode.ResponseMarshaling;
                  response = null;
                  done = false;
                  EventLogHelper.WriteError("Cannot marshal response!", x);
                }
              } else {
                m_LastError = ErrorCode.ResponseTimeout;
              }
            } catch (Exception rxcp){
              m_LastError = ErrorCode.EventFailure;
              EventLogHelper.WriteError("Error waiting for the service to finish command!", rxcp);
            } finally {
              // Reset again so the next exchange starts with End clear, even after a timeout.
              m_ManualResetEventEnd.Reset();
            }
          } catch (Exception cpxp) {
            m_LastError = ErrorCode.PreparationFailed;
            EventLogHelper.WriteError("Error sending command to service!", cpxp);
          }
        } else { 
          m_LastError = ErrorCode.MutexTimedOut;
        }
      } catch (Exception mxp){
        m_LastError = ErrorCode.MutexFailure;
        EventLogHelper.WriteError("Error accessing the mutex!", mxp);
      } finally {
        if (accessMutexSucceeded) {
          // Released only when it was acquired, because ReleaseMutex throws if this thread does
          // not own the mutex.
          m_Mutex.ReleaseMutex();
        }
      }

      if (done && null != response) {
        // The response must echo this command's process id and sequence number; otherwise it
        // belongs to another exchange.
        if (command.ProcessId != response.ProcessId || command.SequenceNumber != response.SequenceNumber) {
          m_LastError = ErrorCode.ResponseMismatch;
        } else if (response.Result == (int)ErrorCode.Success) {
          success= true;
        }
      }

      GC.KeepAlive(this);
      return success;
    }

    #region Members
    private SafeMemoryMappedFileHandle m_MemoryMappedFileHandle;
    private SafeMemoryMappedViewHandle m_MemoryMappedViewHandle;
    private Mutex m_Mutex;
    private ManualResetEvent m_ManualResetEventStart;
    private ManualResetEvent m_ManualResetEventEnd;
    private int m_CurrentSequenceNumber;
    private int m_MutexTimeout = DefaultMutexTimeout;
    private int m_ResponseTimeout = DefaultResponseTimeout;
    private int m_NumberOfRetries;
    private ErrorCode m_LastError;
    #endregion Members

    private static ClientCommunication s_ClientCom = null;
    /// <summary>
    /// Stamped onto commands whose ProcessId is 0, which means "this process".
    /// </summary>
    private readonly static int s_ProcessId = Process.GetCurrentProcess().Id;
  }
  #endregion Class ClientCommunication
}
