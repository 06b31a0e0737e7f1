namespace Siemens.Automation.Multiuser.Server.DataAccess
{
}
