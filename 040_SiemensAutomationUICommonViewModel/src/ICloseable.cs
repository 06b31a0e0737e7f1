using System;
using System.ComponentModel;

namespace Siemens.Automation.UI.Common.ViewModel
{
    /// <summary>
    /// A view-model whose view it can ask to close; the view reports back when it has closed.
    /// </summary>
    public interface ICloseable
    {
        /// <summary>
        /// Asks the view to close; the first view to handle it sets Handled.
        /// </summary>
        event EventHandler<HandledEventArgs> CloseViewRequested;

        event EventHandler<HandledEventArgs> ViewClosed;

        /// <summary>
        /// False keeps the view open.
        /// </summary>
        bool CanClose { get; }

        /// <summary>
        /// Called by the view once it has closed.
        /// </summary>
        void OnViewClosed();
    }
}
