namespace Siemens.Automation.CommonTrace.Global
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using Siemens.Automation.ComponentContracts;

    //--------------------------------------------------------------------------------

    /// <summary>
    /// The TraceEngine wrapper class.
    /// </summary>
    [CLSCompliant(false)]
    [InternalUse]
    public class TraceEngineWrapper : ITraceEngineWrapper
    {
        //--------------------------------------------------------------------------------

        /// <summary>
        /// Enumeration specifying the valid commands for the trace engine.
        /// </summary>
        /// <remarks>see C_TraceAPI02.doc file, section "7.7.5.9. TRACECOMMANDS TrcCommand(...)"
        /// </remarks>
        internal enum TraceEngineCommands
        {
            /// <summary>
            /// Unspecified command.
            /// </summary>
            None,

            /// <summary>
            /// Trace setting will be reloaded from the setting file. The new trace settings are active immediately.<br/>
            /// Only a trace writer are reloaded, which is specified by its name (wide character string)
            /// in the pointer passed to the function (objectToBeUpdated).
            /// </summary>
            TrcCommandUpdateSetting = 1,

            /// <summary>
            /// Global trace settings will be reloaded from the setting file. The new trace settings are active immediately.<br/>
            /// All trace writer are reloaded.<br/>
            /// The pointer must reference to a wide character string containing a handle (8 hexadecimal wide character string), otherwise, a null pointer but no string.
            /// </summary>
            TrcCommandUpdateTW = 2,

            /// <summary>
            /// Global trace settings will be reloaded from the setting file. The new trace settings are active immediately.<br/>
            /// </summary>
            TrcCommandUpdateGlobalSetting = 3,

            /// <summary>
            /// The next trace event is synchronized with timestamp. This is useful at least for time synchronized persistence sinks.
            /// </summary>
            TrcCommandForwardTimestamp = 4
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// The enumeration holding all possible trace engine result values.
        /// </summary>
        internal enum TraceEngineResult
        {
            ///<summary>ok.</summary>
            TrcResultSuccess = 0x00000000,
            ///<summary>general error.</summary>
            TrcResultUnsuccessful = -1,
            ///<summary>the function is not implemented.</summary>
            TrcResultFunctionNotImplemented = -2,
            ///<summary>trace file not available.</summary>
            TrcResultNoTextfile = -3,
            ///<summary>trace area overflow in API.</summary>
            TrcResultTrchdlOverflow = -4,
            ///<summary>system runs our of memory.</summary>
            TrcResultNoMemory = -5,
            ///<summary>handle passed is incorrect or not available.</summary>
            TrcResultInvalidHandle = -6,
            ///<summary>buffer passed by caller is insufficient.</summary>
            TrcResultWriteBuflenInsufficient = -7,
            ///<summary>register guid failed because guid is already in settings files.</summary>
            TrcResultInvalidGuid = -8,
            ///<summary>overflow detected in the the internal structure that holds the trace engine settings.</summary>
            TrcResultMetasettingListOverflow = -9,
            ///<summary>overflow detected in the the internal structure that holds the trace engine binary trace files data.</summary>
            TrcResultBtfListOverflow = -10,
            ///<summary>wrong index access to the trace engine settings.</summary>
            TrcResultInvalidMetasettingListIndex = -11,
            ///<summary>unable to communicate with kernel mode driver.</summary>
            TrcResultKerneldriverNotAvailable = -12,
            ///<summary>version not supported in this trace engine implementation.</summary>
            TrcResultVersionNotSupported = -13,
            ///<summary>some parameters passed are not usable but not NULL.</summary>
            TrcResultParameterProblem = -14,
            ///<summary>overflow detected in the internal structure that holds handles to the trace writers.</summary>
            TrcResultTraceWriterListOverflow = -15,
            ///<summary>problem while opening a trace engine setting.</summary>
            TrcResultSettingOpenFault = -16,
            ///<summary>problem while reading a trace engine setting.</summary>
            TrcResultSettingReadFault = -17,
            ///<summary>problem while open a trace writer.</summary>
            TrcResultTraceWriterOpenFault = -18,
            ///<summary>problem while load e.g. dllName.</summary>
            TrcResultLoadDllFault = -19,
            ///<summary>problem while open the configuration file.</summary>
            TrcResultGlobalSettingOpenFault = -20,
            ///<summary>problem while read the configuration file.</summary>
            TrcResultGlobalSettingReadFault = -21,
            ///<summary>problem while open the internal structure that holds the trace engine binary trace files data.</summary>
            TrcResultBtfOpenFault = -22,
            ///<summary>problem while switch the binary trace file.</summary>
            TrcResultBtfSwitchFault = -23,
            ///<summary>problem while write the binary trace file.</summary>
            TrcResultWriteBtfFault = -24,
            ///<summary>problem during operating with wrong internal length.</summary>
            TrcResultTraceDataLenghtFault = -25,
            ///<summary>unable to send the entry, because the trace block is full and the SettingOutputPolicyXXX is set to Block.</summary>
            TrcResultOverflowBlock = -26,
            ///<summary>unable to send the entry, because the trace block is full and the SettingOutputPolicyXXX is set to Dropfirst.</summary>
            TrcResultOverflowDropFirst = -27,
            ///<summary>unable to send the entry, because the trace block is full and the SettingOutputPolicyXXX is set to DropLast.</summary>
            TrcResultOverflowDropLast = -28,
            ///<summary>a internal error occurred.</summary>
            TrcResultInternalError = -29,
            ///<summary>trace block queue is broken or cannot be assigned.</summary>
            TrcResultQueueMissmatch = -30,
            ///<summary>the filter type is incorrect.</summary>
            TrcResultInvalidTffType = -31,
            ///<summary>overflow detected within trace block queue.</summary>
            TrcResultNoMoreQueue = -32,
            ///<summary>internal error while initializing the trace block queue.</summary>
            TrcResultQueueInitError = -33,
            ///<summary>error(s) counting nested event or event single bit states.</summary>
            TrcResultThreadCounterConfusion = -34,
            ///<summary>timeout expired while prepare next trace block.</summary>
            TrcResultBlockTimeOverflow = -35,
            ///<summary>the trace process is disabled in current configuration.</summary>
            TrcResultTraceDisabled = -36,
            ///<summary>the command is not implemented.</summary>
            TrcResultCommandNotImplemented = -37,
            ///<summary>the configured trace version is not matching the trace engine version.</summary>
            TrcResultVersionMismatch = -38,
            ///<summary>handle open requires too much memory.</summary>
            TrcResultInsufficientMemory = -39,
            ///<summary>trace writer is not existing for the new config read.</summary>
            TrcResultTraceWriterNotFoundInParlist = -40,
            ///<summary>trace writer list is full.</summary>
            TrcResultTraceWriterParlistOverflow = -41,
            ///<summary>setting list is full.</summary>
            TrcResultSettingListOverflow = -42,
            ///<summary>failure while opening binary trace file.</summary>
            TrcResultBtfEntryOpenFault = -43,
            ///<summary>no trace writer exists in DLL.</summary>
            TrcResultNoActiveTraceWriter = -44,
            ///<summary>trace Settingfile not found.</summary>
            TrcResultSettingfileNotFound = -45,
            ///<summary>GlobalTraceSettingfile exists but is read-faulty.</summary>
            TrcResultGlobalsettingsReadFailure = -46,
            ///<summary>the section that contains the global trace settings and all the trace writer lists does not exist into the trace engine configuration file.</summary>
            TrcResultNoGlobalsettingsSection = -47,
            ///<summary>trace mode cannot be determined.</summary>
            TrcResultUnknownTracemode = -48,
            ///<summary>reading failure for TW Settingfile exists but is read-faulty.</summary>
            TrcResultTraceWriterSettingfileReadFault = -49,
            ///<summary>update Settingfile failure.</summary>
            TrcResultUpdateSettingfileFault = -50,
            ///<summary>read open Settingfiles failure.</summary>
            TrcResultReadOpenSettingfilesFault = -51,
            ///<summary>xml file searching failure.</summary>
            TrcResultXmlFileSearchingFault = -52,
            ///<summary>trace writer settings not found.</summary>
            TrcResultTraceWriterSettingsNotFound = -53,
            ///<summary>searching trace writer Settingfile failure.</summary>
            TrcResultSearchTraceWriterSettingfileFault = -54
        }

        //--------------------------------------------------------------------------------

        /// <summary>
        /// The trace engine version to be used.
        /// </summary>
        private const uint TraceEngineVersion = 0x100;

        /// <summary>
        /// The trace engine trace mode to be used.
        /// </summary>
        private const uint TraceEngineMode = 0x00;

        //--------------------------------------------------------------------------------

        /// <summary>
        /// Holds the path to the trace engine.
        /// </summary>
        private string m_TraceEnginePath;

        /// <summary>
        /// Holds the current internal settings.
        /// </summary>
        private TraceEngineWrapperState m_TraceEngineWrapperState;

        /// <summary>
        /// Holds the trace engine handle.
        /// </summary>
        private uint m_TraceEngineHandle;

        //--------------------------------------------------------------------------------

        #region S7TraceEngine64X

        /// <summary>
        /// Open trace handle via meta configuration file and opens the handle. Initillaize the trace connection.
        /// </summary>
        /// <param name="szMetafile">Full path to the meta information configuration file.</param>
        /// <param name="szTraceSettingsFile">Name of the settings file.</param>
        /// <param name="szPath">Path to the settingsfile, default is the current path</param>
        /// <param name="nVersion">The version that must match the meta configuration file.</param>
        /// <param name="szMetaVersion">Guid reflecting the actual version of the meta information file.</param>
        /// <param name="phTrace">The created trace handle.</param>
        /// <returns>Error code</returns>
        /// <remarks>C_TraceAPIv02.doc, section "1.4.9. TRACEOPEN TraceOpen(...)"
        /// </remarks>
        [DllImport("S7TraceEngine64X.dll", EntryPoint = "TraceOpenW", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        private static extern TraceEngineResult TraceEngineOpen(string szMetafile, string szTraceSettingsFile, string szPath, uint nVersion, string szMetaVersion, out uint phTrace);

        /// <summary>
        /// Writes the next trace event into the trace buffer.
        /// </summary>
        /// <param name="hTrace">Handle to trace definition set.</param>
        /// <param name="trcTime">Timestamp of the trace event (0 take TraceGetTime()).</param>
        /// <param name="TraceMode">Parameter reserved for enhancements.</param>
        /// <param name="pBuffer">Address of array with the invidual values.</param>
        /// <param name="TraceDataSetLen">The length of array in byte.</param>
        /// <returns>Error code.</returns>
        /// <remarks>C_TraceAPIv02.doc, section "1.4.1. TRACEWRITE TraceWrite(...)".
        /// </remarks>
        [DllImport("S7TraceEngine64X.dll", EntryPoint = "TraceWrite", CallingConvention = CallingConvention.StdCall)]
        private static extern TraceEngineResult TraceEngineWrite(uint hTrace, long trcTime, uint TraceMode, [In, MarshalAs(UnmanagedType.LPArray)] byte[] pBuffer, int TraceDataSetLen);

        /// <summary>
        /// Closes the trace handle and frees all resources used.
        /// </summary>
        /// <param name="hTrace">The handle to the trace definition set obtained by the call to TraceOpen.</param>
        /// <returns>Error code.</returns>
        /// <remarks>C_TraceAPIv02.doc, section "1.4.8. TRACECLOSE TraceClose(...)".
        /// </remarks>
        [DllImport("S7TraceEngine64X.dll", EntryPoint = "TraceClose", CallingConvention = CallingConvention.StdCall)]
        private static extern TraceEngineResult TraceEngineClose(uint hTrace);

        /// <summary>
        /// The time stamp can be used to get a reference time, normally microseconds since beginning of an epoch, but generated by the hardware.
        /// </summary>
        /// <param name="pTraceTime">Pointer where the function returns the time stamp.</param>
        /// <returns>Error code.</returns>
        /// <remarks>C_TraceAPIv02.doc, section "1.4.2. TRACEGETTIME TraceGetTime(...)".
        /// </remarks>
        [DllImport("S7TraceEngine64X.dll", EntryPoint = "TraceGetTime", CallingConvention = CallingConvention.StdCall)]
        private static extern TraceEngineResult TraceEngineGetTime(out long pTraceTime);

        /// <summary>
        /// Creates a sync point and returns a sync point id. The sync point class contains the combination of the current time stamp (microseconds precision since January 1st, 1601, UTC)
        /// with an individual UUID of the generating component (see reference 13).
        /// </summary>
        /// <param name="hTrace">Handle to trace definition set.</param>
        /// <param name="pSyncPoint">Sync point address.</param>
        /// <returns>Error code.</returns>
        /// <remarks>C_TraceAPIv02.doc, section "1.4.3. TRACECREATESYNCPOINT TraceCreateSyncPoint(...)".
        /// </remarks>
        [DllImport("S7TraceEngine64X.dll", EntryPoint = "TraceCreateSyncPoint", CallingConvention = CallingConvention.StdCall)]
        private static extern TraceEngineResult TraceEngineCreateSyncPoint(uint hTrace, out Guid pSyncPoint);

        /// <summary>
        /// Writes a sync point directly into the trace file. The component before, which created the sync point is master and the next component with the same sync point ID is slave.
        /// </summary>
        /// <param name="hTrace">Handle to trace definition set.</param>
        /// <param name="pSyncPoint">Sync point address.</param>
        /// <param name="flags">Flags (not used yet).</param>
        /// <param name="role">Rrole: Client, service or none.</param>
        /// <returns>Error code.</returns>
        /// <remarks>C_TraceAPIv02.doc, section "1.4.4. TRACEWRITESYNCPOINT TraceWriteSyncPoint(...)".
        /// </remarks>
        [DllImport("S7TraceEngine64X.dll", EntryPoint = "TraceWriteSyncPoint", CallingConvention = CallingConvention.StdCall)]
        private static extern TraceEngineResult TraceEngineWriteSyncPoint(uint hTrace, ref Guid pSyncPoint, uint flags, uint role);

        /// <summary>
        /// Reset the trace output.
        /// </summary>
        /// <param name="hTrace">Handle to trace definition set.</param>
        /// <param name="dwResetMode">Reset mode TrcResetEvents or TrcResetAll.</param>
        /// <returns>Error code.</returns>
        /// <remarks>C_TraceAPIv02.doc, section "1.4.7. TRACEOUTPUTRESETH. TraceOutputResetH(...)".
        /// </remarks>
        [DllImport("S7TraceEngine64X.dll", EntryPoint = "TraceOutputResetH", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        private static extern TraceEngineResult TraceOutputReset(uint hTrace, uint dwResetMode);

        /// <summary>
        /// Updates the trace configuration.
        /// </summary>
        /// <param name="traceEngineCommand">The command</param>
        /// <param name="szObjectToUpdate">The object to be updated.</param>
        /// <returns>Error code.</returns>
        [DllImport("S7TraceEngine64X.dll", EntryPoint="TraceCommand")]
        private static extern TraceEngineResult TraceCommand(uint traceEngineCommand, [Out, MarshalAs(UnmanagedType.BStr)] string szObjectToUpdate);
        #endregion S7TraceEngine64X

        //--------------------------------------------------------------------------------

        #region Properties

        /// <summary>
        /// Gets or sets the wrapper state.
        /// </summary>
        private TraceEngineWrapperState WrapperSate
        {
            // The state only moves through the setter, which ignores undefined enum values and so
            // keeps the last valid state.
            get
            {
                return m_TraceEngineWrapperState;
            }

            set
            {
                // An out-of-range cast value is dropped silently rather than stored, so the state
                // is always a defined TraceEngineWrapperState value.
                if (Enum.IsDefined(typeof(TraceEngineWrapperState), value))
                {
                    m_TraceEngineWrapperState = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the trace engine path.
        /// </summary>
        private string TraceEnginePath
        {
            get
            {
                return m_TraceEnginePath; 
            }

            set
            {
                m_TraceEnginePath = value;
            }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TraceEngineWrapper"/> class.
        /// </summary>
        public TraceEngineWrapper()
        {
            // With no deployment file given, Initialize builds one from
            // GlobalConstants.CommonTraceDeploymentFile to find the engine folder.
            Initialize(null);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TraceEngineWrapper"/> class.
        /// </summary>
        /// <param name="deploymentXmlFile">The deployment XML File object.</param>
        public TraceEngineWrapper(DeploymentXmlFile deploymentXmlFile)
        {
            Initialize(deploymentXmlFile);
        }

        #endregion Constructors

        //--------------------------------------------------------------------------------

        #region ITraceEngineWrapper implementation

        /// <summary>
        /// Opens the trace engine.
        /// </summary>
        /// <param name="traceMetaInfoFileName">Name of the trace meta info file.</param>
        /// <param name="traceSettingsFileName">Name of the trace settings file.</param>
        /// <param name="traceSettingsFilePath">Path of the trace settings file.</param>
        /// <param name="traceMetaInfoFileVersion">The trace meta info file version.</param>
        /// <returns>True if the trace engine could be opened, false otherwise.</returns>
        public bool Open(string traceMetaInfoFileName, string traceSettingsFileName, string traceSettingsFilePath, string traceMetaInfoFileVersion)
        {
            // Open works only from Uninitialized; a second Open while Opened, or any Open after
            // Deactivated, returns false without calling the engine.
            if(!VerifyInternalState(TraceEngineWrapperState.Uninitialized))
            {
                return false;
            }

            // Check the passed string parameters.
            if (traceMetaInfoFileName == null)
            {
                throw new ArgumentNullException("traceMetaInfoFileName");
            }
            else if(traceMetaInfoFileName.Length == 0)
            {
                throw new ArgumentException("The input parameter 'traceMetaInfoFileName' is empty.");
            }
            if (traceSettingsFileName == null)
            {
                throw new ArgumentNullException("traceSettingsFileName");
            }
            else if (traceSettingsFileName.Length == 0)
            {
                throw new ArgumentException("The input parameter 'traceSettingsFileName' is empty.");
            }
            if (traceSettingsFilePath == null)
            {
                throw new ArgumentNullException("traceSettingsFilePath");
            }
            else if (traceSettingsFilePath.Length == 0)
            {
                throw new ArgumentException("The input parameter 'traceSettingsFilePath' is empty.");
            }
            if (traceMetaInfoFileVersion == null)
            {
                throw new ArgumentNullException("traceMetaInfoFileVersion");
            }
            else if (traceMetaInfoFileVersion.Length == 0)
            {
                throw new ArgumentException("The input parameter 'traceMetaInfoFileVersion' is empty.");
            }

            // Loading the DLL by full path first makes the later DllImport calls bind to that
            // module. A zero handle means the engine could not be loaded, and the wrapper is
            // deactivated for good, because Deactivated is never left.
            if(LoadLibrary(TraceEnginePath).ToInt64() == 0)
            {
                WrapperSate = TraceEngineWrapperState.Deactivated;
            }
            else
            {
                uint traceEngineHandle;
                // TraceEngineVersion (0x100) is passed as the version that has to match the meta
                // configuration file.
                TraceEngineResult traceEngineResult = TraceEngineOpen(traceMetaInfoFileName, traceSettingsFileName, traceSettingsFilePath, TraceEngineVersion, traceMetaInfoFileVersion, out traceEngineHandle);

                if(traceEngineResult == TraceEngineResult.TrcResultSuccess)
                {
                    // The handle is stored only on success, so m_TraceEngineHandle stays 0 unless
                    // Opened is reached.
                    m_TraceEngineHandle = traceEngineHandle;
                    WrapperSate = TraceEngineWrapperState.Opened;
                }
                else
                {
                    // Any negative result deactivates the wrapper; a positive non-success code
                    // leaves it Uninitialized, so Open can be called again.
                    ProcessTraceEngineResult(traceEngineResult);
                }
            }

            // The return value is read from the state rather than the result code, so it covers
            // both the load failure and the open failure.
            return TraceEngineWrapperState.Opened == WrapperSate;
        }

        /// <summary>
        /// Closes the trace engine.
        /// </summary>
        public void Close()
        {
            if (!VerifyInternalState(TraceEngineWrapperState.Opened))
            {
                return;
            }

            // After the engine call the handle is cleared and the state set to Uninitialized,
            // which allows a new Open. If the close fails, the state still ends as Uninitialized,
            // overwriting the Deactivated set by ProcessTraceEngineResult.
            TraceEngineResult traceEngineResult = TraceEngineClose(m_TraceEngineHandle);
            ProcessTraceEngineResult(traceEngineResult);
            m_TraceEngineHandle = 0;
            WrapperSate = TraceEngineWrapperState.Uninitialized;
        }

        /// <summary>
        /// Writes a message into the trace engine.
        /// </summary>
        /// <param name="traceTime">Timestamp of the trace entry (0 = use TraceGetTime)</param>
        /// <param name="traceMessageBlob">Reference to the array that acts as input buffer.</param>
        /// <param name="blobLength">Length of the array that represents the blob which is unit byte.</param>
        public void WriteTrace(long traceTime, byte[] traceMessageBlob, int blobLength)
        {
            // Calls made while not Opened return silently, so tracing never throws because the
            // engine is missing or deactivated. Argument checks run only after this state check.
            if (!VerifyInternalState(TraceEngineWrapperState.Opened))
            {
                return;
            }

            // check the passed parameters.
            if(traceMessageBlob == null)
            {
                throw new ArgumentNullException("traceMessageBlob");
            }
            else if((blobLength < 0) || (blobLength > traceMessageBlob.Length))
            {
                // blobLength may be smaller than the array, letting a reused buffer be sent
                // partly; 0 to Length inclusive is accepted.
                throw new ArgumentOutOfRangeException("blobLength", blobLength, "The given blob length doesn't fit the real array length.");
            }

            // Call the trace engine.
            TraceEngineResult traceEngineResult = TraceEngineWrite(m_TraceEngineHandle, traceTime, TraceEngineMode, traceMessageBlob, blobLength);

            // Handle the trace engine result.
            ProcessTraceEngineResult(traceEngineResult);
        }

        /// <summary>
        /// The time stamp can be used to get a reference time, normally microseconds since beginning of an epoch, but generated by the hardware.
        /// </summary>
        /// <returns> time in microseconds since January 1st, 1601 00:00:00 UTC</returns>
        public long GetTime()
        {
            // A result of 0 can mean either "not opened" or a real timestamp; callers cannot tell
            // these apart.
            if (!VerifyInternalState(TraceEngineWrapperState.Opened))
            {
                return 0;
            }

            long traceTimeStamp;
            TraceEngineResult traceEngineResult = TraceEngineGetTime(out traceTimeStamp);

            // Handle the trace engine result.
            ProcessTraceEngineResult(traceEngineResult);
            // On failure the value the engine wrote to the out parameter is returned anyway, while
            // the wrapper deactivates.
            return traceTimeStamp;
        }

        /// <summary>
        /// Creates a sync point and returns a sync point id. The sync point class contains the current time stamp (microseconds precision since January 1st, 1601, UTC)
        /// with a individual UUIDof the generating component (see reference 13).
        /// </summary>
        /// <returns>The created sync point.</returns>
        public Guid CreateSyncPoint()
        {
            // Guid.Empty is returned when the wrapper is not opened, and WriteSyncPoint rejects
            // Guid.Empty.
            Guid syncPoint = Guid.Empty;
            if (!VerifyInternalState(TraceEngineWrapperState.Opened))
            {
                return syncPoint;
            }
            
            TraceEngineResult traceEngineResult = TraceEngineCreateSyncPoint(m_TraceEngineHandle, out syncPoint);

            // Handle the trace engine result.
            ProcessTraceEngineResult(traceEngineResult);

            return syncPoint;
        }

        /// <summary>
        /// Writes a sync point directly into the trace file. The component before, which created the sync point is master and the next component with the same sync point ID is slave.
        /// </summary>
        /// <param name="syncPoint">The sync point.</param>
        /// <param name="role">The role of the operation, i.e. SERVICE or CLIENT.</param>
        public void WriteSyncPoint(Guid syncPoint, TraceEngineRole role)
        {
            if (!VerifyInternalState(TraceEngineWrapperState.Opened))
            {
                return;
            }

            // This check comes after the state check, so an empty GUID throws only while the
            // wrapper is Opened.
            if (syncPoint == Guid.Empty)
            {
                throw new ArgumentException("The given synronization point is empty");
            }

            // A local copy is passed by ref so that the native call cannot change the caller's
            // value.
            Guid syncPointCopy = syncPoint;

            // Currently unused
            uint flags = 0x00;
            
            // The enum value is passed through as is, so the TraceEngineRole numbers must match
            // the native role codes.
            uint traceEngineRole = (uint)role;
            
            TraceEngineResult traceEngineResult = TraceEngineWriteSyncPoint(m_TraceEngineHandle, ref syncPointCopy, flags, traceEngineRole);

            // Handle the trace engine result.
            ProcessTraceEngineResult(traceEngineResult);
        }

        /// <summary>
        /// Resets the trace engine output.
        /// </summary>
        /// <param name="outputResetMode">The output reset mode.</param>
        public void OutputReset(TraceOutputResetMode outputResetMode)
        {
            if(!VerifyInternalState(TraceEngineWrapperState.Opened))
            {
                return;
            }

            // The TraceOutputResetMode numbers are passed unchanged as dwResetMode and must match
            // the native reset modes.
            TraceEngineResult traceEngineResult = TraceOutputReset(m_TraceEngineHandle, (uint)outputResetMode);

            // Handle the trace engine result.
            ProcessTraceEngineResult(traceEngineResult);
        }

        /// <summary>
        /// Sends the command.
        /// </summary>
        /// <param name="traceEngineCommand">The trace engine command.</param>
        /// <param name="objectToBeUpdated">The object to be updated.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Siemens.Usage", "USA1028:EmptyCatchBlockIsNotAllowed")]
        public void SendCommand(uint traceEngineCommand, string objectToBeUpdated)
        {
            // if the provided command is not known, return without action.
            if ((traceEngineCommand <= (uint)TraceEngineCommands.None) || (traceEngineCommand > (uint)TraceEngineCommands.TrcCommandForwardTimestamp))
            {
                return;
            }

            // SendCommand does not check the wrapper state, so it runs even when the wrapper was
            // never opened or is Deactivated.
            try
            {
                if (!string.IsNullOrEmpty(TraceEnginePath))
                {
                    // The LoadLibrary result is ignored; if loading fails, the DllImport call
                    // throws DllNotFoundException, which is caught below. The TraceCommand result
                    // is ignored too and does not change the state.
                    LoadLibrary(TraceEnginePath);
                    TraceCommand(traceEngineCommand, objectToBeUpdated);
                }
            }
            catch (DllNotFoundException)
            {
                // command is dropped silently cause trace engine is not installed on the target system.
            }
        }
        #endregion ITraceEngineWrapper implementation

        //--------------------------------------------------------------------------------

        #region Helper methods

        /// <summary>
        /// Processes specified trace engine result.
        /// </summary>
        /// <param name="traceEngineResult">The trace engine result.</param>
        private void ProcessTraceEngineResult(TraceEngineResult traceEngineResult)
        {
            // Only negative codes count as failures; TrcResultSuccess and any positive value leave
            // the state unchanged.
            if(traceEngineResult < TraceEngineResult.TrcResultSuccess)
            {
                WrapperSate = TraceEngineWrapperState.Deactivated;
            }
        }

        /// <summary>
        /// Verifies whether the internal state has the expected value.
        /// </summary>
        /// <param name="expectedState">The expected state.</param>
        /// <returns>True if actual value and passed values are identical, false otherwise.</returns>
        private bool VerifyInternalState(TraceEngineWrapperState expectedState)
        {
            // Deactivated blocks every operation, even one that expects Deactivated, so once set
            // the wrapper stays inert.
            if (WrapperSate == TraceEngineWrapperState.Deactivated)
            {
                return false;
            }

            return WrapperSate == expectedState;
        }

        /// <summary>
        /// Initializes the specified deployment XML file.
        /// </summary>
        /// <param name="deploymentXmlFile">The deployment XML file.</param>
        private void Initialize(DeploymentXmlFile deploymentXmlFile)
        {
            // The state is set before the path lookup, so a throwing GetPath leaves no half-built
            // instance in another state.
            WrapperSate = TraceEngineWrapperState.Uninitialized;

            // Use the incoming deployment information file or step into the basic directory acccess mode.
            DeploymentXmlFile deploymentXmlFileObject = deploymentXmlFile ?? new DeploymentXmlFile(GlobalConstants.CommonTraceDeploymentFile);

            // The engine DLL path is the deployment file's TraceEngine_BinPath entry combined with
            // S7TraceEngine64X.dll.
            TraceEnginePath = Path.Combine(deploymentXmlFileObject.GetPath(GlobalConstants.TraceEngineBinPath), GlobalConstants.TraceEngineProgFile);
        }

        /// <summary>
        /// Used to preload the engine from an explicit path, since the DllImport declarations name
        /// only the bare file name.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "LoadLibrary", CharSet = CharSet.Auto)]
        internal static extern IntPtr LoadLibrary(string dllname);
        #endregion Helper methods
    }
}
