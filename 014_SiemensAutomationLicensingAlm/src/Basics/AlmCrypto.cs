using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Siemens.Automation.Basics.Licensing
{
    /// <summary>
    /// Protects the grant reply: the caller sends its public key (export blob), the licence
    /// service answers with a session key encrypted for that key (import blob) and the reply data
    /// encrypted with the session key.
    /// </summary>
    internal static class AlmCrypto
    {
        private static bool s_Initialized;

        internal static void Init()
        {
            s_Initialized = true;
        }

        internal sealed class ExchangeBlobs : IDisposable
        {
            private RSACryptoServiceProvider m_KeyPair = new RSACryptoServiceProvider(2048);
            private byte[] m_SessionKey;

            /// <summary>
            /// The caller's public key, base64 encoded.
            /// </summary>
            internal string getExportBlob()
            {
                CheckUsable();
                return Convert.ToBase64String(m_KeyPair.ExportCspBlob(false));
            }

            /// <summary>
            /// The session key from the reply, base64 encoded and encrypted with the caller's key.
            /// </summary>
            internal void setImportBlob(string importBlob)
            {
                CheckUsable();
                m_SessionKey = m_KeyPair.Decrypt(Convert.FromBase64String(importBlob), false);
            }

            /// <summary>
            /// Decrypts base64 reply data (initialisation vector followed by the AES-CBC cipher
            /// text) with the imported session key; the plain text is UTF-16.
            /// </summary>
            internal string DecryptData(string data)
            {
                CheckUsable();
                if (m_SessionKey == null)
                {
                    throw new CryptographicException("No session key has been imported.");
                }

                byte[] bytes = Convert.FromBase64String(data);
                using (var aes = Aes.Create())
                {
                    aes.Key = m_SessionKey;
                    byte[] iv = new byte[aes.BlockSize / 8];
                    Array.Copy(bytes, iv, iv.Length);
                    aes.IV = iv;
                    using (var decryptor = aes.CreateDecryptor())
                    using (var input = new MemoryStream(bytes, iv.Length, bytes.Length - iv.Length))
                    using (var crypto = new CryptoStream(input, decryptor, CryptoStreamMode.Read))
                    using (var reader = new StreamReader(crypto, Encoding.Unicode))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }

            public void Dispose()
            {
                m_KeyPair?.Dispose();
                m_KeyPair = null;
                m_SessionKey = null;
            }

            private void CheckUsable()
            {
                if (!s_Initialized)
                {
                    throw new InvalidOperationException("AlmCrypto.Init has not been called.");
                }

                if (m_KeyPair == null)
                {
                    throw new ObjectDisposedException(nameof(ExchangeBlobs));
                }
            }
        }
    }
}
