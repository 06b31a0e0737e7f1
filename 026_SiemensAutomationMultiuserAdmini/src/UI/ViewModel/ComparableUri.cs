/*
 * Extends Uri with an ordering so that addresses can be sorted, keeping every Uri construction
 * form and comparing by the text of the URI.
 */
using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
  public sealed class ComparableUri : Uri, IComparable
  {
    public ComparableUri(string uriString)
      : base(uriString)
    {
    }

    public ComparableUri(string uriString, UriKind uriKind)
      : base(uriString, uriKind)
    {
    }

    public ComparableUri(Uri baseUri, string relativeUri)
      : base(baseUri, relativeUri)
    {
    }

    public ComparableUri(Uri baseUri, Uri relativeUri)
      : base(baseUri, relativeUri)
    {
    }

    public ComparableUri(SerializationInfo serializationInfo, StreamingContext streamingContext)
      : base(serializationInfo, streamingContext)
    {
    }

    /// <summary>
    /// Compares the ToString() text of both sides with invariant culture, ignoring case. A null or
    /// non-Uri argument gives a null string, which the comparer orders before any non-null string,
    /// so this instance then compares greater.
    /// </summary>
    public int CompareTo(object obj)
    {
      var uri = obj as Uri;

      var uriString = uri?.ToString();

      return StringComparer.InvariantCultureIgnoreCase.Compare(ToString(), uriString);
    }
  }
}
