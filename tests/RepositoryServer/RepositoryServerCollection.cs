using Xunit;

namespace Siemens.Automation.Tests.RepositoryServer
{
    /// <summary>
    /// The repository server tests share the machine's one service name, configuration file and
    /// service registration, so they run one after another.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class RepositoryServerCollection
    {
        public const string Name = "RepositoryServer";
    }
}
