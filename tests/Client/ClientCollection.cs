using Xunit;

namespace Siemens.Automation.Tests.Client
{
    /// <summary>
    /// The client tests share one repository server (its project servers run as processes) and
    /// run one after another.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class ClientCollection : ICollectionFixture<RepositoryServerHost>
    {
        public const string Name = "Client";
    }
}
