using System;
using System.Net;

namespace Siemens.Automation.Multiuser.Communication
{
    /// <summary>
    /// A repository server, named by its URL (e.g. net.tcp://host:8735). The URL's scheme chooses
    /// the transport. Two addresses are equal when their URLs are; the credential is not part of the
    /// identity.
    /// </summary>
    public sealed class ServerAddress : IEquatable<ServerAddress>
    {
        public ServerAddress(Uri uri, NetworkCredential credential = null)
        {
            Uri = uri ?? throw new ArgumentNullException(nameof(uri));
            Credential = credential;
        }

        public Uri Uri { get; }

        /// <summary>
        /// Alternate credentials for the server; null means the caller's own identity.
        /// </summary>
        public NetworkCredential Credential { get; }

        public bool Equals(ServerAddress other)
        {
            return other != null && Uri.Equals(other.Uri);
        }

        public override bool Equals(object obj) => Equals(obj as ServerAddress);

        public override int GetHashCode() => Uri.GetHashCode();

        public override string ToString() => Uri.ToString();
    }

    /// <summary>
    /// A project of a repository server.
    /// </summary>
    public sealed class ProjectAddress : IEquatable<ProjectAddress>
    {
        public ProjectAddress(string name, ServerAddress serverAddress)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
            ServerAddress = serverAddress ?? throw new ArgumentNullException(nameof(serverAddress));
        }

        public string Name { get; }

        public ServerAddress ServerAddress { get; }

        public bool Equals(ProjectAddress other)
        {
            return other != null && string.Equals(Name, other.Name, StringComparison.Ordinal) && ServerAddress.Equals(other.ServerAddress);
        }

        public override bool Equals(object obj) => Equals(obj as ProjectAddress);

        public override int GetHashCode() => Name.GetHashCode() ^ ServerAddress.GetHashCode();

        public override string ToString() => ServerAddress + " " + Name;
    }

    /// <summary>
    /// A workspace (session) of a project. Workspace 0 is the project's own workspace, used by the
    /// administration tools.
    /// </summary>
    public sealed class WorkspaceAddress : IEquatable<WorkspaceAddress>
    {
        public WorkspaceAddress(int workspaceId, ProjectAddress project)
        {
            WorkspaceId = workspaceId;
            Project = project ?? throw new ArgumentNullException(nameof(project));
        }

        public int WorkspaceId { get; }

        public ProjectAddress Project { get; }

        public bool Equals(WorkspaceAddress other)
        {
            return other != null && WorkspaceId == other.WorkspaceId && Project.Equals(other.Project);
        }

        public override bool Equals(object obj) => Equals(obj as WorkspaceAddress);

        public override int GetHashCode() => WorkspaceId ^ Project.GetHashCode();

        public override string ToString() => Project + " #" + WorkspaceId;
    }
}
