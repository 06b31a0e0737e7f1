using System.IO;
using System.Text;

namespace Siemens.Automation.Portal.Server.Host.Configuration
{
   public static class AccessRightsVerifier
   {
      /// <summary>
      /// Checks if the logged-in user has write access in the given location.
      /// If write access is denied, an exception will be thrown.
      /// </summary>
      public static void VerifyWriteAccessInLocation(string repository)
      {
         // Creates the folder if missing, so the check itself needs create rights on the parent.
         Directory.CreateDirectory(repository);
         string tempFile = Path.Combine(repository, Path.GetRandomFileName());
         // Any denial surfaces as the exception thrown by the write; a random file name avoids
         // clashing with existing files.
         File.AppendAllText(tempFile, @"write access is granted", Encoding.ASCII);
         File.Delete(tempFile);
      }
   }
}
