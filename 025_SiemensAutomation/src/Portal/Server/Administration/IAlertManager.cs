using System.Collections.Generic;

namespace Siemens.Automation.Portal.Server.Administration
{
   /// <summary>
   /// An alert manager is used to manage alerts
   /// </summary>
   public interface IAlertManager
   {
      /// <summary>
      /// Gets all alerts of this alert manager
      /// </summary>
      IEnumerable<IAlert> Alerts { get; }
      
      /// <summary>
      /// Acknowledges an alert. This means, it is removed from the list of alerts
      /// in this alert manager
      /// </summary>
      /// <param name="alert">The alert that should be acknowledged</param>
      void AcknowledgeAlert(IAlert alert);
   }
}
