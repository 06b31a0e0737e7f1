/*
 * Chooses the directory store that holds a user's account: local user types map to the machine's
 * account store, while domain users, domain groups and well-known groups map to the domain.
 */
using System.DirectoryServices.AccountManagement;
using Siemens.Automation.Multiuser.AccessControl.ServiceContract.DataAccess;
using Siemens.Automation.Multiuser.Server.Common.Security.Exceptions;
using Siemens.Automation.Multiuser.Server.Common.UserManagement;

namespace Siemens.Automation.Multiuser.AccessControl
{
	internal static class ContextTypeProvider
	{
		internal static ContextType GetContextType(User entity)
		{
			switch (entity.UserType)
			{
				case UserType.LocalUser:
				case UserType.LocalGeneratedUser:
					return ContextType.Machine;
				case UserType.DomainUser:
				case UserType.DomainGroup:
				case UserType.WellKnownGroup:
					return ContextType.Domain;
				// Any other user type cannot be located and raises an exception naming the user.
				default:
					throw new UnknownContextTypeException("Unknown context type for user name \"" + entity.UserName + "\".");
			}
		}
	}
}
