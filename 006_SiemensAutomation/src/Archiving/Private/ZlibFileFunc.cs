/*
 * Table of stream callbacks and an opaque pointer, passed by ref to the native open call. The
 * field order must match the native function table.
 */
using System;

namespace Siemens.Automation.Archiving.Private
{
    internal struct ZlibFileFunc
    {
        public StreamFunctions.OpenFileFunc OpenFile;
        public StreamFunctions.ReadFileFunc ReadFile;
        public StreamFunctions.WriteFileFunc WriteFile;
        public StreamFunctions.TellFileFunc TellFile;
        public StreamFunctions.SeekFileFunc SeekFile;
        public StreamFunctions.CloseFileFunc CloseFile;
        public StreamFunctions.TesterrorFileFunc ErrorFile;
        public IntPtr Opaque;
    }
}
