using System.IO;

namespace Siemens.Automation.Multiuser.Communication.Common.Properties
{
    /// <summary>
    /// The binary resources of this assembly: the built-in timeout configuration (JSON, UTF-8) of
    /// each performance profile, embedded from Properties/*_timeoutconfig.json.
    /// </summary>
    internal static class Resources
    {
        internal static byte[] fast_timeoutconfig => GetBytes("fast_timeoutconfig");

        internal static byte[] middle_timeoutconfig => GetBytes("middle_timeoutconfig");

        internal static byte[] slow_timeoutconfig => GetBytes("slow_timeoutconfig");

        private static byte[] GetBytes(string name)
        {
            using (var stream = typeof(Resources).Assembly.GetManifestResourceStream(typeof(Resources).FullName + "." + name))
            using (var buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                return buffer.ToArray();
            }
        }
    }
}
