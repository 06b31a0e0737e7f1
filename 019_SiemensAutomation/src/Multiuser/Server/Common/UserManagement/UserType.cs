namespace Siemens.Automation.Multiuser.Server.Common.UserManagement
{
    /// <summary>
    /// The kind of account a user name stands for. Values 0 to 4 are the ids of the
    /// access-control database's UserType table.
    /// </summary>
    public enum UserType
    {
        LocalUser = 0,
        DomainUser = 1,
        LocalUserGroup = 2,
        DomainUserGroup = 3,
        DomainController = 4,
        LocalGeneratedUser = 5,
        DomainGroup = 6,
        WellKnownGroup = 7,
    }
}
