/*
 * Event by which a view model asks its view to close.
 */
using System;
using System.ComponentModel;

namespace Siemens.Automation.Diagnostics.Report.Viewer.Common.ViewModel
{
    public interface ICloseable
    {
        event EventHandler<HandledEventArgs> CloseViewRequested;
    }
}
