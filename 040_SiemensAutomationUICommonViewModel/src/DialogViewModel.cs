using System;
using System.ComponentModel;

namespace Siemens.Automation.UI.Common.ViewModel
{
    /// <summary>
    /// Base of the dialogs' view-models: a closeable view-model that may always be closed.
    /// </summary>
    public abstract class DialogViewModel : NotifyObject, ICloseable
    {
        public event EventHandler<HandledEventArgs> CloseViewRequested;

        public event EventHandler<HandledEventArgs> ViewClosed;

        public virtual bool CanClose => true;

        public void OnViewClosed()
        {
            ViewClosed?.Invoke(this, new HandledEventArgs());
        }

        protected void OnCloseViewRequested()
        {
            CloseViewRequested?.Invoke(this, new HandledEventArgs());
        }
    }
}
