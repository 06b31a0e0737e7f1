/*
 * Data contract for one comment record. Each property is bound by its DataMember name to a
 * serialized key such as "userName" or "projectVersion", so renaming a C# property keeps the
 * format, while editing a Name string changes it.
 */
using System;
using System.Runtime.Serialization;

namespace Siemens.Automation.Multiuser.Powertools.Commands
{
    [DataContract]
    sealed class Comment
    {
        [DataMember(Name = "userName")]
        internal string UserName { get; set; }

        [DataMember(Name = "dateTime")]
        internal DateTime DateTime { get; set; }

        [DataMember(Name = "text")]
        internal string Text { get; set; }

        [DataMember(Name = "projectVersion")]
        internal string ProjectVersion { get; set; }
        /// <summary>
        /// Public, unlike its siblings; DataContract serialization includes DataMember properties
        /// whatever their visibility. Both flags are held as strings, not bools.
        /// </summary>
        [DataMember(Name = "enableCommissionining")]
        public string EnableCommissionining { get; set; }
        [DataMember(Name = "enableDivergentData")]
        public string EnableDivergentData { get; set; }

        [DataMember(Name = "computerName")]
        internal string ComputerName { get; set; }
    }
}
