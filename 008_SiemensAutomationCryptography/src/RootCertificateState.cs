namespace Siemens.Automation.Cryptography
{
  /// <summary>
  /// Whether the certificate chain of a catalogue signature ends in a trusted root.
  /// </summary>
  internal enum RootCertificateState
  {
    /// <summary>The chain could not be checked (no signature, or no verification service).</summary>
    Unknown,
    Trusted,
    NotTrusted
  }
}
