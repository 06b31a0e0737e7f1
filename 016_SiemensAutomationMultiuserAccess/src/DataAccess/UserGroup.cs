namespace Siemens.Automation.Multiuser.AccessControl.ServiceContract.DataAccess
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// User Group for the AccessControl Service.
    /// </summary>
    [DataContract]
    [Serializable] 
    public class UserGroup
    {
       
        /// <summary>
        /// Gets or sets the group name
        /// </summary>
        [DataMember]
        public string GroupName { get; set; }
        
        /// <summary>
        /// Gets or sets the role id
        /// </summary>
        [DataMember]
        public int RoleId { get; set; }

    }
}
