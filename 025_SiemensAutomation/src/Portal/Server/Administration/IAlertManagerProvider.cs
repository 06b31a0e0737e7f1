namespace Siemens.Automation.Portal.Server.Administration
{
   /// <summary>
   /// This interface is used for classes that can provide an alert manager
   /// </summary>
   public interface IAlertManagerProvider
   {
      /// <summary>
      /// Determines whether the provider is able to provide an alert manager. 
      /// Depending on source implementations of this member have some heuristics to determine this property.
      /// </summary>
      bool CanGetAlertManager { get; }

      /// <summary>
      /// Gets the alert manager of this provider
      /// </summary>
      IAlertManager GetAlertManager();
   }
}
