using System;

namespace Siemens.Automation.Project.Server.ServiceContract
{
    /// <summary>
    /// The conditions an object lock request is checked against; a refusal names the ones that failed.
    /// </summary>
    [Flags]
    public enum LockConditionsDo
    {
        None = 0,
        NotHeldByOther = 1,
        WorkspaceUpToDate = 2
    }

    /// <summary>
    /// How an object changed in a revision: the values the history database keeps and the client shows.
    /// </summary>
    public enum ChangeType
    {
        Unknown = 0,
        User = 1,
        Create = 2,
        Delete = 3,
        Edit = 4
    }

    /// <summary>
    /// Which of the client's transfer options the server cannot serve.
    /// </summary>
    public enum TransferOptionIncompatibilities
    {
        DeltaVersion,
        CompressionStrategy
    }
}
