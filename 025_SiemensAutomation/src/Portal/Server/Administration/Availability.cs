namespace Siemens.Automation.Portal.Server.Administration
{
   /// <summary>
   /// Availability of a history entry.
   /// </summary>
   public enum Availability
   {
      /// <summary>
      /// The underlying data is no longer available
      /// </summary>
      Unavailable = 0,

      /// <summary>
      /// The underlying data is available, but has NOT been pinned, and can thus be removed.
      /// </summary>
      Available,

      /// <summary>
      /// The underlying data is available, and has been pinned.
      /// </summary>
      Retained
   }
}
