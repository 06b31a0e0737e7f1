/*
 * Marks a component whose state can be reloaded on demand through Refresh.
 */
namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public interface IRefreshable
    {
        void Refresh();
    }
}
