namespace Siemens.Automation.Multiuser.Administration
{
    /// <summary>
    /// Access to additional information about the currently logged in user.
    /// </summary>
    public interface IUserInfo
    {
        /// <summary>
        /// Name of the currently logged in user.
        /// </summary>
        string CurrentUserName { get; }

        /// <summary>
        /// Determines whether the user with the given name is the currently logged in user.
        /// </summary>
        /// <param name="userName">Name of the user to compare.</param>
        /// <returns><code>true</code> if the given user is the currently logged in user; otherwise <code>false</code>.</returns>
        bool IsCurrentUser(string userName);
    }
}
