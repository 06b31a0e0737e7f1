namespace Siemens.Automation.Portal.Server.Administration
{
   /// <summary>
   /// Describes an alert. An alert normally has a name and a message
   /// </summary>
   public interface IAlert
   {
      /// <summary>
      /// Name of the alert
      /// </summary>
      string Name { get; }
         
      /// <summary>
      /// The alert message
      /// </summary>
      string Message { get; }
   }
}
