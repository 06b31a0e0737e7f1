/*
 * Maps a BindingType to a configured WCF binding. The security mode is picked from the running
 * platform, and then each of the three variants gets the same size and quota limits from one
 * constant.
 */
using System;
using System.ServiceModel;
using System.Xml;

namespace Siemens.Automation.Multiuser.Communication.Common.Binding
{
    /// <summary>
    /// Builds the WCF binding of a transport. Messages carry project chunks (see
    /// CompressionStrategy.MaximumChunkSize), so the size limits are raised well above them.
    /// Windows authentication is used where the platform has it (Windows); elsewhere (Mono) the
    /// transport runs without security, because Windows transport security does not exist there.
    /// </summary>
    public class BindingFactory
    {
        /// <summary>
        /// 64 × 1024 × 1024 = 67,108,864 bytes. Buffered WCF transfer needs MaxBufferSize to equal
        /// MaxReceivedMessageSize, so both get this value, and it must stay below int.MaxValue.
        /// </summary>
        private const int s_MaxMessageSize = 64 * 1024 * 1024;

        public System.ServiceModel.Channels.Binding GetBindingFromType(BindingType bindingType)
        {
            bool windowsSecurity = Environment.OSVersion.Platform == PlatformID.Win32NT;
            switch (bindingType)
            {
                case BindingType.NetTcp:
                {
                    var binding = new NetTcpBinding(windowsSecurity ? SecurityMode.Transport : SecurityMode.None);
                    if (windowsSecurity)
                    {
                        binding.Security.Transport.ClientCredentialType = TcpClientCredentialType.Windows;
                    }
                    binding.MaxReceivedMessageSize = s_MaxMessageSize;
                    binding.MaxBufferSize = s_MaxMessageSize;
                    SetQuotas(binding.ReaderQuotas);
                    return binding;
                }
                case BindingType.Http:
                {
                    // TransportCredentialOnly authenticates the caller over plain HTTP without
                    // encrypting the message; None also drops authentication.
                    var binding = new BasicHttpBinding(windowsSecurity ? BasicHttpSecurityMode.TransportCredentialOnly : BasicHttpSecurityMode.None);
                    if (windowsSecurity)
                    {
                        binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Windows;
                    }
                    binding.MaxReceivedMessageSize = s_MaxMessageSize;
                    binding.MaxBufferSize = s_MaxMessageSize;
                    SetQuotas(binding.ReaderQuotas);
                    return binding;
                }
                case BindingType.Https:
                {
                    // HTTPS always keeps transport security because it does not depend on Windows;
                    // only client authentication falls back to None elsewhere.
                    var binding = new BasicHttpBinding(BasicHttpSecurityMode.Transport);
                    binding.Security.Transport.ClientCredentialType = windowsSecurity ? HttpClientCredentialType.Windows : HttpClientCredentialType.None;
                    binding.MaxReceivedMessageSize = s_MaxMessageSize;
                    binding.MaxBufferSize = s_MaxMessageSize;
                    SetQuotas(binding.ReaderQuotas);
                    return binding;
                }
                default:
                    // Any other value, such as an integer cast to the enum, fails here instead of
                    // returning null.
                    throw new ArgumentOutOfRangeException(nameof(bindingType), bindingType, "Unknown binding type.");
            }
        }

        /// <summary>
        /// Reader quotas are limited separately from message size. Unless they are raised, a large
        /// string or array in a chunk fails to deserialize even though the message size is allowed.
        /// </summary>
        private static void SetQuotas(XmlDictionaryReaderQuotas quotas)
        {
            quotas.MaxArrayLength = s_MaxMessageSize;
            quotas.MaxBytesPerRead = s_MaxMessageSize;
            quotas.MaxStringContentLength = s_MaxMessageSize;
        }
    }
}
