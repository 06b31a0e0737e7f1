/*
 * Bit flags for grant requests. AlmSession writes a combined value as hex, so NagBoxEnabled |
 * NoErrorBox = 33 becomes FLAGS="0x21". No member uses bit 12 (4096).
 */
using System;

namespace Siemens.Automation.Licensing.Alm
{
    [Flags]
    public enum GrantModes
    {
        None = 0,
        NagBoxEnabled = (1 << 0),
        CyclicNagBox = (1 << 1),
        GrantSimulate = (1 << 2),
        HideMLKSplash = (1 << 3),
        StopRunning = (1 << 4),
        NoErrorBox = (1 << 5),
        TrialTopMost = (1 << 6),
        NoHistory = (1 << 7),
        OnlyRemote = (1 << 8),
        HistoryFirst = (1 << 9),
        LocalFirst = (1 << 10),
        NagBoxDelayed = (1 << 11),
        TrialWarning = (1 << 13),
        AutoTrial = (1 << 14),
        NoTrial = (1 << 15),
        MlkNoText = (1<<16),
        MlkNoSplash = (1<<17),
    }
}
