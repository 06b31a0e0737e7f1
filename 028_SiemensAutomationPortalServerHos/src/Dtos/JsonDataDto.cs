/*
 * Data contract for the per-project metadata stored as a JSON string in the project record.
 * CreateProject serializes a minimal instance with the name, Disabled set to true and divergent
 * data enabled. UpdateProjectInfo deserializes it, merges a CommentDto into it and writes the
 * whole object back.
 */
namespace Siemens.Automation.Portal.Server.Host.Dtos
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class JsonDataDto
    {
        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "createdBy")]
        public string CreatedBy { get; set; }

        /// <summary>
        /// Null means no UpdateProjectInfo call has filled the record yet; that selects the
        /// first-fill branch of UpdateJsonDataWithComment.
        /// </summary>
        [DataMember(Name = "created")]
        public DateTime? Created { get; set; }

        [DataMember(Name = "lastModifiedBy")]
        public string LastModifiedBy { get; set; }

        [DataMember(Name = "lastModified")]
        public DateTime? LastModified { get; set; }

        [DataMember(Name = "comment")]
        public string Comment { get; set; }

        [DataMember(Name = "disabled")]
        public bool Disabled { get; set; }

        [DataMember(Name = "projectVersion")]
        public string ProjectVersion { get; set; }

        [DataMember(Name = "enableCommissioning")]
        public bool EnableCommissioning { get; set; }

        /// <summary>
        /// Nullable so that records stored without this key can be told apart; GetCurrentJsonData
        /// turns a missing value into true.
        /// </summary>
        [DataMember(Name = "enableDivergentData")]
        public bool? EnableDivergentData { get; set; }
    }
}
