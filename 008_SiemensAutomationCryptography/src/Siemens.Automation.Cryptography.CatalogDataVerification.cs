/*
 * Decides whether a catalog checks out. A catalog file path is wrapped in CatalogData, which
 * starts with null Content and Unknown State. VerifyCatalogData returns Valid only when the
 * catalog file's signature is valid and every Content key names an existing file; otherwise it
 * returns Invalid. Content must be filled before verification, since the existence check iterates
 * it.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Siemens.Automation.Cryptography
{
  public enum CatalogDataVerificationState
  {
    Unknown,
    Valid,
    Invalid
  }

  internal class CatalogData
  {
    public readonly string CatalogFile;

    public List<KeyValuePair<string, byte[]>> Content;

    /// <summary>
    /// VerifyCatalogData returns a state rather than storing it, so this stays Unknown unless a
    /// caller assigns the result.
    /// </summary>
    public CatalogDataVerificationState State;

    public CatalogData(string path)
    {
      CatalogFile = path;
      Content = null;
      State = CatalogDataVerificationState.Unknown;
    }
  }

  internal class CatalogContentChecker
  {
    /// <summary>
    /// Marshals the bool result as a single byte for native callers.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool AreContainedFilesExisting(CatalogData catalogData)
    {
      bool allExist = true;
      foreach (var catalogItem in catalogData.Content)
      {
        // Once allExist is false, && skips File.Exists, so later entries are not touched. Content
        // must be non-null; an empty list yields true.
        allExist = allExist && File.Exists(catalogItem.Key);
      }
      return allExist;
    }
  }

  internal class CatalogSignatureData
  {
    internal readonly bool IsValidSignature;
    internal readonly RootCertificateState RootCertificate;

    internal CatalogSignatureData([MarshalAs(UnmanagedType.U1)] bool isValid, RootCertificateState rootCertificateState)
    {
      IsValidSignature = isValid;
      RootCertificate = rootCertificateState;
    }
  }

  internal static class CatalogDataVerifierSync
  {
    internal static CatalogDataVerificationState VerifyCatalogData(CatalogData catalog)
    {
      // The signature is checked first, and && skips the file scan when the signature fails. Only
      // IsValidSignature decides here; RootCertificate is not read.
      if (CatalogSignatureVerifier.VerifyCatalogSignature(catalog.CatalogFile).IsValidSignature
        && CatalogContentChecker.AreContainedFilesExisting(catalog))
      {
        return CatalogDataVerificationState.Valid;
      }

      return CatalogDataVerificationState.Invalid;
    }
  }
}
