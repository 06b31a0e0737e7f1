/*
 * Tests the tool's certificate commands and CertificateValidator against the confirmed
 * certificates that are stored in the user's settings under one key. The constructor saves the
 * stored value and removes it, so each test starts with an empty store; Dispose writes the saved
 * value back, or removes the key if nothing was stored. One test drives the show, confirm and
 * remove commands through Mupt.Run against a local TLS endpoint. The other calls the validator
 * directly with an address that contains an escaped space. TlsEndpoint accepts connections on a
 * background thread, completes the handshake with a certificate loaded from an embedded PFX, and
 * answers every request with 404.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Siemens.Automation.Multiuser.Powertools;
using Siemens.Automation.Multiuser.Powertools.Exceptions;
using Siemens.Automation.Multiuser.Powertools.Utilities.Settings;
using Xunit;

namespace Siemens.Automation.Tests.Powertools
{
    /// <summary>
    /// The confirmed certificates are kept in the user's settings (isolated storage); the tests
    /// put back what was there.
    /// </summary>
    public sealed class CertificateTests : IDisposable
    {
        private const string SettingsKey = "MUPT_ValidCertificates";

        private readonly AppSettings m_Settings = new AppSettings();
        /// <summary>
        /// Null when nothing was stored; Dispose uses this to choose between restoring the value
        /// and removing the key.
        /// </summary>
        private readonly object m_Saved;

        public CertificateTests()
        {
            m_Saved = m_Settings.Load(SettingsKey);
            m_Settings.Remove(SettingsKey);
        }

        public void Dispose()
        {
            if (m_Saved != null)
            {
                m_Settings.Save(SettingsKey, m_Saved);
            }
            else
            {
                m_Settings.Remove(SettingsKey);
            }
        }

        [Fact]
        public void ConfirmShowAndRemove()
        {
            using (var server = new TlsEndpoint())
            {
                Assert.Equal((int)ErrorCode.OK, Mupt.Run(out var output, "certificate", "show"));
                Assert.Contains("No certificate has been confirmed yet.", output);

                // -f trusts the certificate the server presents without asking and keeps it.
                Assert.Equal((int)ErrorCode.ServerNotReachable, Mupt.Run(out output, "certificate", "confirm", "-s", server.Url, "-f"));
                // Confirm reports ServerNotReachable because nothing useful answers behind the
                // endpoint, yet the certificate was kept. The short listing shows it as the URL, a
                // semicolon and the thumbprint.
                Assert.Equal((int)ErrorCode.OK, Mupt.Run(out output, "certificate", "show", "-d", "short"));
                Assert.Contains(server.Url + ";" + server.Certificate.Thumbprint, output);

                // Without -f the certificate is not removed and the command returns NotConfirmed;
                // with -f it is removed.
                Assert.Equal((int)ErrorCode.NotConfirmed, Mupt.Run(out output, "certificate", "remove", "-s", server.Url));
                Assert.Equal((int)ErrorCode.OK, Mupt.Run(out output, "certificate", "remove", "-s", server.Url, "-f"));
                // The exit code is not checked here; only the message that the store is empty
                // again is.
                Mupt.Run(out output, "certificate", "show");
                Assert.Contains("No certificate has been confirmed yet.", output);
            }
        }

        [Fact]
        public void ACertificateKeptForAnAddressIsFoundForItAgain()
        {
            var certificate = TlsEndpoint.LoadCertificate();
            // An address whose text and escaped form differ: it is kept and looked up by the same key.
            var uri = new Uri("https://127.0.0.1:8443/multi%20user/");
            // The validator built with true accepts the certificate it has not seen before and
            // stores it. A second validator built without that argument accepts it because it
            // finds it in the settings. The entry key is uri.AbsoluteUri, which keeps %20 escaped.
            Assert.True(new CertificateValidator(m_Settings, true).IsCertificateValid(uri, certificate, null));
            Assert.True(new CertificateValidator(m_Settings).IsCertificateValid(uri, certificate, null));
            Assert.Equal(certificate.Thumbprint, ((Dictionary<string, string>)m_Settings.Load(SettingsKey))[uri.AbsoluteUri]);
        }

        /// <summary>
        /// An https endpoint on a free port of 127.0.0.1 that presents a self-signed test certificate
        /// (CN=mupt test server, valid for 100 years); no service answers behind it.
        /// </summary>
        private sealed class TlsEndpoint : IDisposable
        {
            /// <summary>
            /// Port 0 lets the operating system choose a free port. The constructor reads the
            /// actual port back from LocalEndpoint after Start to build Url.
            /// </summary>
            private readonly TcpListener m_Listener = new TcpListener(IPAddress.Loopback, 0);
            private readonly Thread m_Thread;

            public TlsEndpoint()
            {
                Certificate = LoadCertificate();
                m_Listener.Start();
                Url = "https://127.0.0.1:" + ((IPEndPoint)m_Listener.LocalEndpoint).Port + "/";
                // A background thread does not keep the process alive if it is still blocked after
                // Dispose's Join gives up.
                m_Thread = new Thread(Serve) { IsBackground = true };
                m_Thread.Start();
            }

            public X509Certificate2 Certificate { get; }

            public string Url { get; }

            public static X509Certificate2 LoadCertificate()
            {
                // Each call decodes the base64 PFX constant into a new certificate object with an
                // exportable key.
                return new X509Certificate2(Convert.FromBase64String(Pfx), string.Empty, X509KeyStorageFlags.Exportable);
            }

            private void Serve()
            {
                while (true)
                {
                    try
                    {
                        // The accept blocks until a client connects. Stopping the listener in
                        // Dispose makes it throw, and the SocketException or
                        // ObjectDisposedException handlers below end the thread.
                        using (var client = m_Listener.AcceptTcpClient())
                        using (var stream = new SslStream(client.GetStream()))
                        {
                            stream.AuthenticateAsServer(Certificate);
                            // No service answers here: the request is read and answered 404.
                            var request = new System.Text.StringBuilder();
                            var buffer = new byte[4096];
                            int read;
                            // Reads only until the blank line that ends the request headers
                            // appears, or until the client closes; any body is ignored. The 404
                            // answer says Connection: close, and the using blocks then close the
                            // connection.
                            while (!request.ToString().Contains("\r\n\r\n") && (read = stream.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                request.Append(System.Text.Encoding.ASCII.GetString(buffer, 0, read));
                            }
                            var answer = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                            stream.Write(answer, 0, answer.Length);
                        }
                    }
                    catch (ObjectDisposedException)
                    {
                        return;
                    }
                    catch (SocketException)
                    {
                        return;
                    }
                    catch (Exception)
                    {
                        // A client that refuses the certificate ends the handshake.
                    }
                }
            }

            public void Dispose()
            {
                // Stop comes first so the blocked accept fails and the loop exits. Join then waits
                // at most 5 seconds and does not throw if the thread is still running.
                m_Listener.Stop();
                m_Thread.Join(5000);
            }

            private const string Pfx = "MIIJWQIBAzCCCR8GCSqGSIb3DQEHAaCCCRAEggkMMIIJCDCCA78GCSqGSIb3DQEHBqCCA7AwggOsAgEAMIIDpQYJKoZIhvcNAQcBMBwGCiqGSIb3DQEMAQMwDgQIe6u9txMKz7gCAggAgIIDeOG+xfVm7VrELawcPG6hM63wsYaRluJGguxUobmJAvendcAGz2/2TI0PAGBRR5al1jB+vTcvw+0WaKKjpMu6zgSztzKZWYsAwUWPdXjRAaBR098ejG4rMYfW4tXQn2i0GVTOjAFyqTG8JSKTHQ+TT9qWJdNLRyuuxE0bMVEs6GguZY/yY8cJXtqOmFfQ0kQonPLIN02zwKNNx+ZrP+Q2su8/uZ2P89n3fh2uf9rtTaYEDjzkfTZka+0V5vAVXklis1FddLJc8lNaDRlD0T+E/HIHAg1E4J2vkQXGrIIEevp+jjwkDzAu/076QM9XD8tpldrp0Pmlkxzb7TarTBHtkbZ4VdTpQls7+srgQfWMLk87uFSyZAzIHkqLtfklEpUXFHwMbIkuNhp39fFGcsFxgaKhS19vK+2G+9KJnYddGqeU7mq1IMcHYIGMr7MGXvCFYqaMHfu5DN5Xh+y4TTHwiONMAt7QlRrBuQ9q8uQCcrzFEXrSt0ZRv5xVe8VNyXtKguLA7gdzRKj+ZMLi8CN7P97URBBKVH9tglz+MYXmAD1jq6dMP0BhcfDhrRu2M+3WW98gabB/BaDZ8pEcY/0YX3+U06L2xoxNf3IGMMMRLvYoHmi3uumBHjW91MMW591kMKBHJB8gsZ0cHDpvHghGb9UdDAQzMewmg7f5pa6ZqIO7RizQRpGkDR7aAh8AFnztb5nizLVNOsyRyd0zvx3FOtogpkYHMC83j6Wwa4l+bgCY/M2jiQUtK+MRMG25X1tvdcDVzWqCQ/DSqfAt1A5WNLOuR5k8VKv7J0pjkbq5M4E2J3ePP40m8QJL4jkM8fZQEmcAYt8sByI2llOnaonOCr46Af+E/Wj/3QBIRfod09zAaFTghCew+powTQ+3B3kXi8qr64loGF9utif0Fnl3NQpzcjQ1nKkFtUGNKorfR2erSIHiS3ral6oMPuHy3yWlv+EcoG38BV3MtWa7pimP8xqF5LAw1CTeQxjac7bjLcXuAtJcYjHNyh6KU2U8t3wX6dLk4bjD7h8gnfH7cWN+IWBi74eDi7XMu3k27qjxeK+j+Uy946reD6ucuWUO2vms6DfE2z/YDV77WXifySCiICZzYtIAFzieX77lkiGbMMwXPFXJGoZ4C5RntTmarldgN6K7fDHyeLqBVSes31ZX78hWYK4EYu0wPDCCBUEGCSqGSIb3DQEHAaCCBTIEggUuMIIFKjCCBSYGCyqGSIb3DQEMCgECoIIE7jCCBOowHAYKKoZIhvcNAQwBAzAOBAj0qmi6DyuHIQICCAAEggTIGlL7MBnJlEiaMJ1aWu4FF0d0HJqmKbWqFGMCBB9xLUqDjXXw9mnSUjSLEjqvLIkDr5mDwaDaaTDd2NRbC/Z1eOujzIg3SU8B12HY1V86iAxaJ1QuAO3w9XR8tiFOTT5Pab9OHP0ZiWm/tyK8EEaUbwcRBmDD8Dv7vJhGwsLiDkw0FxtNEFZyTIPhNGGTEx+K1ZoUM9q24RyiIkrxprePlLiWK1l7TiiORdHtimIjkfUQtPmWQ/WtGfaoz7jtFGjFsOwSY1rrVttOgmBWfi5yY1t0Bqoi4vrHuRC6qnnP1j47Bz4VI4s/Cg6qqFIECe7REhRZX9L+F78RQF4Tzg8yRQr6+XURrNgHIy17eKyKtWLxyHm+nm7PeHz06SACSHzkIuJWFIVSSmwOTHNgGiStlmN5o9X2mdABr6fHstO0V6mOfI8FQvc6E10TVCFcm9cIWKwtZfsJ/x7JVqAF9waNbnod0dVbnhXUMQShTfttMq/nbBK7PkKDPzAj4xJ5yEVgOFdXuflsRaCR+T/MmEUvaXgWXGhjBDeqYjUNy/pbKWn55FrsGvOk3Oc0wRbAtQ3aHifek/Fa2U37CgWsP6gsIy2quqDmgAOvLNA8m4o4PqXXlyOPl1m/aUCq5nat3v/fMJ2dlJJ9NH36B7lRFc6YLTDJsS7/ckTxGx8uFfnjHCSJpPMwXjugfcIFncdZAiABP1KTrpc185qiU+N1CaceHtw7RNWJ11DKYsbaIQb2o6FAnx0rFmCjCb5pSRXZlMgiIcJ2uB19xLl9e6CuEMXQDz1MzCjlQhWys/bO/W6BvRsQQI64m4qp1ae6KGZWGngyObJkwSuAybPND1UoMFV1GWKjpZJXwGv3Xb5s4FcjA8idnzi81o4N+r55AKDGltKXk1alH2vhiLJ997OJbK0CoOz33C5fRDc7eYfJr6fisX5qoFJJf2aEhiZVbLJjfdj6FNtCulawDQXJKKds/LrVZ3M9S4kI4rFdIemjSUW4zu3FcGBAslf+yTKsNCWIZTuYMxw7E0KTJ56x0g6S52rMT8EzKjBtyjgWUIqOP4WfSViWOpTiUdW9OFEohRI17tDOuxCTkSlW/szkgoBEM2YcoCc2cmoHMw/uDPMndAfQWxhUQpssuS7fcSVNuDGXXLe+yED24qDEM1LAstChh/j6hU/k8cuFSGiHsmS12dllKH+PxEEDTEaMxdPRSyP7o+AV7QMR2t3NlohJDWBhF1k7Ey8JwvuhOgJPv/gYezoJBzw5KnCHM+NkPqF7fO+hQdE+hIb3tAjbWsZZvCOmvWshfmyxWTWgVvnyDQYM9zLfBuxj+23gz3kLk1FoxWSwTcbKsoVAAmyuEnHWE6ss9zIqEgcX9FrY4lwoRRBtrGvFL4CkeHAtQ4qUPzIxr2x9C2QCjpVyaCXiS18TeyF5WYgDDbKOexb3W6l6DvXvfkn5A2ImjS+S/nKJUg9Z9zyFTSSAyz3WzIH8atahU1Z4ZQuEInBbFPnP5TX0VDsVjTeM8Z90SnLxGXkjDK3B4fBjcvhf00Ha8w2ZZVSgsRC/0j/4l0ftfNLgKM9lhQLv6RA6RbJ62WfdajSQEj2zvPatjRtlj3OGFPk7N3cHN4XbAMLcbqbWlCrPEPfbMSUwIwYJKoZIhvcNAQkVMRYEFNibARYjPVJkUQRSO9t1AU8XYviyMDEwITAJBgUrDgMCGgUABBToxpv2U+3sC92icNPQd/97UYIT1AQICOMTQD0gPq4CAggA";
        }
    }
}
