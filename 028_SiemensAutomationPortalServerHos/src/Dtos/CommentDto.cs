/*
 * Data contract for the comment JSON that a client passes to UpdateProjectInfo. It carries the
 * text, timestamp and project version, plus two optional flags that are merged into the stored
 * project metadata.
 */
namespace Siemens.Automation.Portal.Server.Host.Dtos
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class CommentDto
    {
        [DataMember(Name = "userName")]
        public string UserName { get; set; }

        [DataMember(Name = "dateTime")]
        public DateTime? DateTime { get; set; }

        [DataMember(Name = "text")]
        public string Text { get; set; }

        [DataMember(Name = "projectVersion")]
        public string ProjectVersion { get; set; }

        /// <summary>
        /// Null leaves the stored commissioning flag unchanged on later updates. The value is read
        /// only under this exact JSON key.
        /// </summary>
        [DataMember(Name = "enableCommissionining")]
        public bool? EnableCommissioning { get; set; }

        [DataMember(Name = "enableDivergentData")]
        public bool? EnableDivergentData { get; set; }
    }
}
