using System.Windows.Input;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
    /// <summary>
    /// This interface allows to call internal Delete method without accessing inner privat implementation.
    /// </summary>
    public interface IDeleteable
    {
        /// <summary>
        /// Command that will initialize deletion of referenced element.
        /// </summary>
        ICommand DeleteCommand { get; }
    }
}
