/*
 * Decides for each file whether its contents match a signed Windows catalogue. The constructor
 * reads every given catalogue once into a list of full paths and expected hashes, leaving the
 * content null where wintrust.dll cannot be called. Validate scans the read catalogues for entries
 * naming the file and asks GetState for that catalogue's verdict, which is computed once and
 * cached on the CatalogData. It then compares the expected hash with one computed by
 * CatalogReader. All calls into the catalogue API go through CatalogReader and the native mirrors
 * below.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Siemens.Automation.Cryptography
{
  /// <summary>
  /// Checks installed files against signed catalogue (.cat) files. A catalogue lists files by
  /// name (its "File" member attribute, relative to the installation root, which is the parent of
  /// the catalogue's folder) with their hash (the member tag). A file is Valid when a catalogue
  /// lists it, that catalogue's signature verifies and all files it lists exist, and the file's
  /// hash matches; Invalid when a catalogue lists it but one of these fails; Unknown when no
  /// catalogue lists it.
  /// Reading catalogues and hashing files uses the Windows catalogue API (wintrust.dll); where it
  /// does not exist no catalogue can be read, and every file is Unknown.
  /// </summary>
  public sealed class CatalogValidator
  {
    /// <summary>
    /// One entry per constructor argument, in the given order, including catalogues whose content
    /// could not be read.
    /// </summary>
    private readonly List<CatalogData> m_Catalogs = new List<CatalogData>();

    public CatalogValidator(string[] catalogFiles)
    {
      if (catalogFiles == null)
      {
        throw new ArgumentNullException(nameof(catalogFiles));
      }

      foreach (string catalogFile in catalogFiles)
      {
        var catalog = new CatalogData(catalogFile);
        try
        {
          // Only a missing library or entry point is swallowed, leaving Content null so Validate
          // skips this catalogue; any other exception from reading, such as a FormatException from
          // a malformed hash tag, escapes the constructor.
          catalog.Content = CatalogReader.ReadContent(catalogFile);
        }
        catch (DllNotFoundException)
        {
        }
        catch (EntryPointNotFoundException)
        {
        }
        m_Catalogs.Add(catalog);
      }
    }

    /// <summary>
    /// Checks one file, given by its absolute path.
    /// </summary>
    public CatalogDataVerificationState Validate(string absoluteFilePath)
    {
      // Normalised so it can be compared, ignoring case, with the full paths ReadContent builds.
      string fullPath = Path.GetFullPath(absoluteFilePath);
      CatalogDataVerificationState result = CatalogDataVerificationState.Unknown;
      // A matching entry that fails a check only records Invalid and the search goes on, so a
      // later match in the same or another catalogue can still return Valid. Example: catalogue A
      // lists the file with a stale hash and catalogue B with the current one; A sets Invalid,
      // then B returns Valid.
      foreach (CatalogData catalog in m_Catalogs.Where(x => x.Content != null))
      {
        foreach (var entry in catalog.Content.Where(x => string.Equals(x.Key, fullPath, StringComparison.OrdinalIgnoreCase)))
        {
          // The checks stop at the first failure, so a file is hashed only when its catalogue
          // verifies and the file exists.
          if (GetState(catalog) == CatalogDataVerificationState.Valid && File.Exists(fullPath)
              && CatalogReader.CalculateHash(fullPath).SequenceEqual(entry.Value))
          {
            return CatalogDataVerificationState.Valid;
          }

          result = CatalogDataVerificationState.Invalid;
        }
      }

      return result;
    }

    /// <summary>
    /// Verifies a catalogue on first use and caches the verdict in its State; locking on the
    /// CatalogData keeps concurrent Validate calls from verifying the same catalogue at once. An
    /// Unknown verdict is indistinguishable from not yet checked, so verification runs again on the
    /// next call.
    /// </summary>
    private static CatalogDataVerificationState GetState(CatalogData catalog)
    {
      lock (catalog)
      {
        if (catalog.State == CatalogDataVerificationState.Unknown)
        {
          catalog.State = CatalogDataVerifierSync.VerifyCatalogData(catalog);
        }

        return catalog.State;
      }
    }

    /// <summary>
    /// Reads catalogue members and file hashes through the Windows catalogue API.
    /// </summary>
    private static class CatalogReader
    {
      private const uint CRYPTCAT_OPEN_EXISTING = 0x00000002;

      /// <summary>
      /// An unopenable catalogue yields an empty list rather than null, so Validate still scans it
      /// and finds nothing. Example: for D:\Root\Cat\x.cat the root is D:\Root, and a member named
      /// bin\a.dll becomes D:\Root\bin\a.dll.
      /// </summary>
      internal static List<KeyValuePair<string, byte[]>> ReadContent(string catalogFile)
      {
        string catalogDirectory = Path.GetDirectoryName(Path.GetFullPath(catalogFile));
        // GetDirectoryName returns null when the catalogue's folder is itself a drive root; that
        // folder then serves as the root.
        string rootDirectory = Path.GetDirectoryName(catalogDirectory) ?? catalogDirectory;
        var content = new List<KeyValuePair<string, byte[]>>();

        IntPtr catalog = NativeMethods.CryptCATOpen(catalogFile, CRYPTCAT_OPEN_EXISTING, IntPtr.Zero, 0, 0);
        // Both zero and -1 are treated as failure to open.
        if (catalog == IntPtr.Zero || catalog == new IntPtr(-1))
        {
          return content;
        }

        try
        {
          IntPtr member = IntPtr.Zero;
          // Each call takes the previous member and returns the next; zero as input gives the
          // first, and zero as result ends the loop.
          while ((member = NativeMethods.CryptCATEnumerateMember(catalog, member)) != IntPtr.Zero)
          {
            var catMember = (CRYPTCATMEMBER)Marshal.PtrToStructure(member, typeof(CRYPTCATMEMBER));
            IntPtr attribute = NativeMethods.CryptCATGetAttrInfo(catalog, member, "File");
            // Members lacking a File attribute or a reference tag are skipped rather than failing
            // the whole read.
            if (attribute == IntPtr.Zero || string.IsNullOrEmpty(catMember.pwszReferenceTag))
            {
              continue;
            }

            var catAttribute = (CRYPTCATATTRIBUTE)Marshal.PtrToStructure(attribute, typeof(CRYPTCATATTRIBUTE));
            // cbValue counts bytes of UTF-16 text, so half of it is the character count, and
            // trailing NUL characters are trimmed. Example: cbValue 22 for a ten-character name
            // plus terminator reads 11 characters and keeps the ten.
            string fileName = Marshal.PtrToStringUni(catAttribute.pbValue, (int)catAttribute.cbValue / 2).TrimEnd('\0');
            // Backslashes in the stored name become the platform separator before joining with the
            // root, and GetFullPath resolves any . or .. segments.
            string filePath = Path.GetFullPath(Path.Combine(rootDirectory, fileName.Replace('\\', Path.DirectorySeparatorChar)));
            content.Add(new KeyValuePair<string, byte[]>(filePath, FromHex(catMember.pwszReferenceTag)));
          }
        }
        finally
        {
          // In finally so an exception while reading members still closes the catalogue handle.
          NativeMethods.CryptCATClose(catalog);
        }

        return content;
      }

      /// <summary>
      /// Returns an empty array when no admin context or hash can be obtained; that cannot equal a
      /// non-empty expected hash.
      /// </summary>
      internal static byte[] CalculateHash(string filePath)
      {
        IntPtr admin;
        if (!NativeMethods.CryptCATAdminAcquireContext(out admin, IntPtr.Zero, 0))
        {
          return new byte[0];
        }

        try
        {
          using (FileStream stream = File.OpenRead(filePath))
          {
            uint size = 0;
            // The first call, with a null buffer, only reports the needed size; the second fills
            // the buffer. The raw handle stays valid because the stream remains open for the whole
            // using block.
            NativeMethods.CryptCATAdminCalcHashFromFileHandle(stream.SafeFileHandle.DangerousGetHandle(), ref size, null, 0);
            var hash = new byte[size];
            if (size == 0 || !NativeMethods.CryptCATAdminCalcHashFromFileHandle(stream.SafeFileHandle.DangerousGetHandle(), ref size, hash, 0))
            {
              return new byte[0];
            }

            return hash;
          }
        }
        finally
        {
          // Released even when opening the file throws.
          NativeMethods.CryptCATAdminReleaseContext(admin, 0);
        }
      }

      /// <summary>
      /// Two hex digits per byte, either case. Example: "0AFF" gives {0x0A, 0xFF}; with an odd
      /// length the last digit is not read.
      /// </summary>
      private static byte[] FromHex(string hex)
      {
        var bytes = new byte[hex.Length / 2];
        for (int i = 0; i < bytes.Length; i++)
        {
          bytes[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
        }

        return bytes;
      }
    }

    /// <summary>
    /// Mirrors the native member layout so PtrToStructure can read it; only pwszReferenceTag is
    /// used.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct CRYPTCATMEMBER
    {
      public uint cbStruct;
      [MarshalAs(UnmanagedType.LPWStr)] public string pwszReferenceTag;
      [MarshalAs(UnmanagedType.LPWStr)] public string pwszFileName;
      public Guid gSubjectType;
      public uint fdwMemberFlags;
      public IntPtr pIndirectData;
      public uint dwCertVersion;
      public uint dwReserved;
      public IntPtr hReserved;
      public uint sEncodedIndirectDataSize;
      public IntPtr sEncodedIndirectData;
      public uint sEncodedMemberInfoSize;
      public IntPtr sEncodedMemberInfo;
    }

    /// <summary>
    /// Only cbValue and pbValue are read: the attribute's raw value and its length in bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct CRYPTCATATTRIBUTE
    {
      public uint cbStruct;
      public IntPtr pwszReferenceTag;
      public uint dwAttrTypeAndAction;
      public uint cbValue;
      public IntPtr pbValue;
      public uint dwReserved;
    }

    private static class NativeMethods
    {
      [DllImport("wintrust.dll", CharSet = CharSet.Unicode, SetLastError = true)]
      internal static extern IntPtr CryptCATOpen(string pwszFileName, uint fdwOpenFlags, IntPtr hProv, uint dwPublicVersion, uint dwEncodingType);

      [DllImport("wintrust.dll", SetLastError = true)]
      internal static extern IntPtr CryptCATEnumerateMember(IntPtr hCatalog, IntPtr pPrevMember);

      [DllImport("wintrust.dll", CharSet = CharSet.Unicode, SetLastError = true)]
      internal static extern IntPtr CryptCATGetAttrInfo(IntPtr hCatalog, IntPtr pCatMember, string pwszReferenceTag);

      [DllImport("wintrust.dll", SetLastError = true)]
      [return: MarshalAs(UnmanagedType.Bool)]
      internal static extern bool CryptCATClose(IntPtr hCatalog);

      [DllImport("wintrust.dll", SetLastError = true)]
      [return: MarshalAs(UnmanagedType.Bool)]
      internal static extern bool CryptCATAdminAcquireContext(out IntPtr phCatAdmin, IntPtr pgSubsystem, uint dwFlags);

      [DllImport("wintrust.dll", SetLastError = true)]
      [return: MarshalAs(UnmanagedType.Bool)]
      internal static extern bool CryptCATAdminCalcHashFromFileHandle(IntPtr hFile, ref uint pcbHash, byte[] pbHash, uint dwFlags);

      [DllImport("wintrust.dll", SetLastError = true)]
      [return: MarshalAs(UnmanagedType.Bool)]
      internal static extern bool CryptCATAdminReleaseContext(IntPtr hCatAdmin, uint dwFlags);
    }
  }
}
