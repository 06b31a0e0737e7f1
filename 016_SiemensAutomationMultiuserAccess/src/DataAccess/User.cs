namespace Siemens.Automation.Multiuser.AccessControl.ServiceContract.DataAccess
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Siemens.Automation.Multiuser.Server.Common.UserManagement;

    /// <summary>
    /// The User class for the AccessControl Service.
    /// </summary>
    [DataContract]
    [Serializable]
    public class User
    {
        /// <summary>
        /// Gets or sets the name of the user.
        /// </summary>
        /// <value>The name of the user.</value>
        [DataMember]
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets the type of the user.
        /// </summary>
        /// <value>The type of the user.</value>
        [DataMember]
        public UserType UserType { get; set; }
         
        /// <summary>
        /// Gets or sets the user groups.
        /// </summary>
        /// <value>The user groups.</value>
        [DataMember]
        public IEnumerable<UserGroup> UserGroups { get; set; }

        /// <summary>
        /// Gets or sets the assigned role of the user.
        /// </summary>
        /// <value>The assigned role.</value>
        [DataMember]
        public string Role { get; set; }
    }
}
