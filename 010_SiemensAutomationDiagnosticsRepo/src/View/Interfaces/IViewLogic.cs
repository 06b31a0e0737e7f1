/*
 * Logic object that is handed its view of type T through Initialize.
 */
namespace Siemens.Automation.Diagnostics.Report.Viewer.View.Interfaces
{
    public interface IViewLogic<T>
    {
        void Initialize(T view);
    }
}
