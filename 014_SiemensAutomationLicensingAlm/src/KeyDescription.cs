/*
 * Holds one license key as read from a reply by ToKeyDescription, each property taken from the
 * matching child element. A missing text element gives an empty string and a missing numeric one
 * gives 0. The long properties are filled from Int32 conversions, so they stay within the int
 * range.
 */
namespace Siemens.Automation.Licensing.Alm
{
    public sealed class KeyDescription
    {
        public int ResultCode { get; set; }
        public string Source { get; set; }
        public string Licensor { get; set; }
        public string DisplayName { get; set; }
        public string Name { get; set; }
        public long Type { get; set; }
        public long Count { get; set; }
        public string ProductFamily { get; set; }
        public string ProductVersion { get; set; }
        public string UserName { get; set; }
        public string UserPC { get; set; }
        public string SerialId { get; set; }
        public long StateLogical { get; set; }
        public long StatePhysical { get; set; }
        public long Validity { get; set; }
        public long ValidityAct { get; set; }
        public long TimeStep { get; set; }
        public long TimeUnit { get; set; }
        public string MLFB { get; set; }
        public string Path { get; set; }
        public string PluginType { get; set; }
    }
}
