// Namespaces that files of this folder import (SessionListViewModel, MainViewModel) and of which
// they use nothing any more; declared so that the imports resolve.
namespace Siemens.Automation.Multiuser.Administration.Projects
{
}

namespace Siemens.Automation.Portal.Server.Administration.ViewModel.Contracts
{
}
