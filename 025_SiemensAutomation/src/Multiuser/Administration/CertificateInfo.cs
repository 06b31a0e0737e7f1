/*
 * Holds a certificate's URI, subject, expiry and hash, each set once in the constructor. Equality
 * compares all four, and the hash code uses the hash alone with the same case-insensitive
 * comparer, so equal instances get equal hash codes.
 */
namespace Siemens.Automation.Multiuser.Administration
{
   using System;

   public sealed class CertificateInfo : IEquatable<CertificateInfo>
   {
      public Uri Uri { get; }

      public string Subject { get; }

      public DateTime ExpirationDate { get; }

      public string Hash { get; }

      public CertificateInfo(Uri uri, string subject, DateTime expirationDate, string hash)
      {
         // Only the URI is checked, because Equals calls Uri.Equals on this instance.
         if (uri == null) 
         {
            throw new ArgumentNullException(nameof(uri));
         }
         
         Uri = uri;
         Subject = subject;
         ExpirationDate = expirationDate;
         Hash = hash;
      }
       
      public override int GetHashCode()
      {
         return StringComparer.InvariantCultureIgnoreCase.GetHashCode(this.Hash);
      }

      public override bool Equals(object obj)
      {
         return this.Equals(obj as CertificateInfo);
      }

      public bool Equals(CertificateInfo other)
      {
         if (other == null)
         {
            return false;
         }

         // For example, hashes "AB12" and "ab12" match, but subjects that differ only in case do
         // not.
         return this.Uri.Equals(other.Uri)
         && StringComparer.InvariantCultureIgnoreCase.Equals(this.Hash, other.Hash)
         && StringComparer.InvariantCulture.Equals(this.Subject, other.Subject)
         && this.ExpirationDate == other.ExpirationDate;
      }  
   }
}
