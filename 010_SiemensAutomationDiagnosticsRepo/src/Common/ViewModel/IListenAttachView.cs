/*
 * Hook a view model gets when it is bound to a view.
 */
namespace Siemens.Automation.Diagnostics.Report.Viewer.Common.ViewModel
{
    public interface IListenAttachView
    {
        void OnBoundToView();
    }
}
