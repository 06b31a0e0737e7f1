/*
 * Helpers for GUIDs: an empty-GUID test, and conversion between GUID arrays and a flat byte array
 * holding each GUID's 16 bytes back to back.
 */
using System;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    internal static class GuidExtensions
    {
        internal static bool IsEmpty(this Guid guid)
        {
            return guid.Equals(Guid.Empty);
        }
    }

    internal static class Utility
    {
        internal static Guid[] ByteArrayToGuidArray(byte[] byteArray)
        {
            int guidSizeInBytes = Guid.NewGuid().ToByteArray().Length;
            // Trailing bytes short of a full GUID are dropped: 40 bytes give two GUIDs and 8 bytes
            // are ignored.
            Guid[] guidArray = new Guid[byteArray.Length / guidSizeInBytes];
            for (int i = 0; i < (byteArray.Length / guidSizeInBytes); i++)
            {
                byte[] tempGuid = new byte[guidSizeInBytes];
                Buffer.BlockCopy(byteArray, i * guidSizeInBytes, tempGuid, 0, guidSizeInBytes);
                guidArray[i] = new Guid(tempGuid);
            }

            return guidArray;
        }

        internal static byte[] GuidArrayToByteArray(Guid[] guidArray)
        {
            int guidSizeInBytes = Guid.NewGuid().ToByteArray().Length;
            // A null array maps to null rather than to an empty byte array, which is what an empty
            // GUID array gives.
            if (guidArray == null)
            {
                return null;
            }

            byte[] byteArray = new byte[guidArray.Length * guidSizeInBytes];
            for (int i = 0; i < guidArray.Length; i++)
            {
                Buffer.BlockCopy(guidArray[i].ToByteArray(), 0, byteArray, guidSizeInBytes * i, guidSizeInBytes);
            }

            return byteArray;
        }
    }
}
