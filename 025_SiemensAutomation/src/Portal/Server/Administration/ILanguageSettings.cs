using System;
using System.Globalization;

namespace Siemens.Automation.Portal.Server.Administration
{
   /// <summary>
   /// This interface is used to get and set the language
   /// </summary>
   public interface ILanguageSettings
   {
      /// <summary>
      /// Gets or sets the language
      /// </summary>
      CultureInfo Language { get; set; }

      /// <summary>
      /// This event is fired when the language has changed
      /// </summary>
      event EventHandler LanguageChanged;
   }
}
