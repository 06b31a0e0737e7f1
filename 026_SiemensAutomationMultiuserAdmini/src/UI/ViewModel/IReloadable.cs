using System.Windows.Input;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
    /// <summary>
    /// This interface allows to call internal Load method without accessing inner privat implementation.
    /// </summary>
    public interface IReloadable
    {
        /// <summary>
        /// Command that will initialize (Re)loading.
        /// </summary>
        ICommand ReloadCommand { get; }
    }
}
