/*
 * Plain pair of a compression strategy name and an int delta version.
 */
namespace Siemens.Automation.Project.Server.ServiceContract
{
    public class TransferOptions
    {
        public string CompressionStrategy { get; set; }
        public int DeltaVersion { get; set; }
    }
}
