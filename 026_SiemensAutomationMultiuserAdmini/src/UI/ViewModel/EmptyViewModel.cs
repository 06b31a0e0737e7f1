/*
 * A view model with no members of its own beyond ViewModelBase.
 */
using Siemens.Automation.Portal.Server.Administration;
using Siemens.Automation.UI.Common.ViewModel;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
    public class EmptyViewModel : ViewModelBase
    {
    }
}
