namespace Siemens.Automation.Multiuser.Server.Common.UserManagement
{
    /// <summary>
    /// The roles a user can hold, lowest first. Member, Contributor and Manager carry the ids of
    /// the access-control database's Role table; Observer is the floor below every stored role.
    /// </summary>
    public enum Role
    {
        Observer = 0,
        Member = 1,
        Contributor = 2,
        Manager = 3,
    }
}
