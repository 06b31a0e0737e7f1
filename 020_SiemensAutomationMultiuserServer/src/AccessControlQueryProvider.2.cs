using Siemens.Automation.Multiuser.Server.Common.Security;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
}
