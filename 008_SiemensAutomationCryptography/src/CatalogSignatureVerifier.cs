/*
 * Turns the result of WinVerifyTrust for one catalogue file into a CatalogSignatureData pair of
 * signature validity and root-certificate state. VerifyCatalogSignature calls Verify, which builds
 * a WINTRUST_FILE_INFO and a WINTRUST_DATA structure in unmanaged memory and points the second at
 * the first. It then calls wintrust and frees both blocks whatever the outcome. A missing library
 * or entry point is caught at the outer call and reported as not valid with an unknown root.
 */
using System;
using System.Runtime.InteropServices;

namespace Siemens.Automation.Cryptography
{
  /// <summary>
  /// Verifies the Authenticode signature of a catalogue (.cat) file with WinVerifyTrust. That
  /// service is Windows-only: where wintrust.dll does not exist the signature counts as not valid
  /// and the root certificate as unknown.
  /// </summary>
  internal static class CatalogSignatureVerifier
  {
    /// <summary>
    /// Action identifier handed to WinVerifyTrust; Verify copies it into a local because the call
    /// takes it by reference.
    /// </summary>
    private static readonly Guid s_GenericVerifyV2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");

    private const uint WTD_UI_NONE = 2;
    private const uint WTD_REVOKE_NONE = 0;
    private const uint WTD_CHOICE_FILE = 1;
    private const uint WTD_STATEACTION_IGNORE = 0;
    private const int CERT_E_UNTRUSTEDROOT = unchecked((int)0x800B0109);
    private const int CERT_E_CHAINING = unchecked((int)0x800B010A);

    internal static CatalogSignatureData VerifyCatalogSignature(string catalogFile)
    {
      int result;
      try
      {
        result = Verify(catalogFile);
      }
      catch (DllNotFoundException)
      {
        // Thrown at the first call into wintrust.dll where that library cannot be loaded.
        return new CatalogSignatureData(false, RootCertificateState.Unknown);
      }
      catch (EntryPointNotFoundException)
      {
        return new CatalogSignatureData(false, RootCertificateState.Unknown);
      }

      if (result == 0)
      {
        return new CatalogSignatureData(true, RootCertificateState.Trusted);
      }

      // Only a zero result counts as a valid, trusted signature; among the failures just these two
      // chain codes give NotTrusted, and any other nonzero code leaves the root Unknown.
      bool rootNotTrusted = result == CERT_E_UNTRUSTEDROOT || result == CERT_E_CHAINING;
      return new CatalogSignatureData(false, rootNotTrusted ? RootCertificateState.NotTrusted : RootCertificateState.Unknown);
    }

    private static int Verify(string catalogFile)
    {
      IntPtr fileInfoPtr = IntPtr.Zero;
      IntPtr dataPtr = IntPtr.Zero;
      try
      {
        // cbStruct carries the marshalled size; hFile and pgKnownSubject stay zero, so the file is
        // named by its path alone.
        var fileInfo = new WINTRUST_FILE_INFO
        {
          cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_FILE_INFO)),
          pcwszFilePath = catalogFile
        };
        fileInfoPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WINTRUST_FILE_INFO)));
        // StructureToPtr copies the path into a newly allocated native string, which the
        // DestroyStructure call in the finally block frees again; false because the fresh block
        // holds no earlier structure to free.
        Marshal.StructureToPtr(fileInfo, fileInfoPtr, false);

        // No UI, no revocation checks, a file choice pointing at the block above, and an ignore
        // state action, so no state handle is kept that would need a closing call.
        var data = new WINTRUST_DATA
        {
          cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_DATA)),
          dwUIChoice = WTD_UI_NONE,
          fdwRevocationChecks = WTD_REVOKE_NONE,
          dwUnionChoice = WTD_CHOICE_FILE,
          pFile = fileInfoPtr,
          dwStateAction = WTD_STATEACTION_IGNORE
        };
        dataPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WINTRUST_DATA)));
        Marshal.StructureToPtr(data, dataPtr, false);

        Guid action = s_GenericVerifyV2;
        // -1 is passed as the window handle, and the returned code goes unchanged to
        // VerifyCatalogSignature.
        return NativeMethods.WinVerifyTrust(new IntPtr(-1), ref action, dataPtr);
      }
      finally
      {
        // Each block is freed only if it was allocated, so an exception part-way through still
        // releases what exists; WINTRUST_DATA holds no marshalled strings and needs only
        // FreeHGlobal.
        if (fileInfoPtr != IntPtr.Zero)
        {
          Marshal.DestroyStructure(fileInfoPtr, typeof(WINTRUST_FILE_INFO));
          Marshal.FreeHGlobal(fileInfoPtr);
        }
        if (dataPtr != IntPtr.Zero)
        {
          Marshal.FreeHGlobal(dataPtr);
        }
      }
    }

    /// <summary>
    /// Field order and types must match the native structure, since StructureToPtr lays the fields
    /// out in this order.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct WINTRUST_FILE_INFO
    {
      public uint cbStruct;
      [MarshalAs(UnmanagedType.LPWStr)] public string pcwszFilePath;
      public IntPtr hFile;
      public IntPtr pgKnownSubject;
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct WINTRUST_DATA
    {
      public uint cbStruct;
      public IntPtr pPolicyCallbackData;
      public IntPtr pSIPClientData;
      public uint dwUIChoice;
      public uint fdwRevocationChecks;
      public uint dwUnionChoice;
      public IntPtr pFile;
      public uint dwStateAction;
      public IntPtr hWVTStateData;
      public IntPtr pwszURLReference;
      public uint dwProvFlags;
      public uint dwUIContext;
      public IntPtr pSignatureSettings;
    }

    private static class NativeMethods
    {
      [DllImport("wintrust.dll", CharSet = CharSet.Unicode)]
      internal static extern int WinVerifyTrust(IntPtr hwnd, ref Guid pgActionID, IntPtr pWVTData);
    }
  }
}
