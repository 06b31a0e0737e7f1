/*
 * Minimal user value holding only a name, which the constructor sets once and nothing changes
 * afterwards.
 */
namespace Siemens.Automation.Multiuser.Administration.UserManagement
{
    internal class User : IUser
    {
        public User(string name)
        {
            Name = name;
        }

        public string Name
        {
            get;
            private set;
        }
    }
}
