using System;

namespace Siemens.Automation.Portal.Project.Server.UploadDownload.Jobs;

/// <summary>
/// A running transfer of a session: End waits for it to finish, Cancel stops it.
/// </summary>
internal interface IDeltaJob : IDisposable
{
    void End();

    void Cancel();
}
