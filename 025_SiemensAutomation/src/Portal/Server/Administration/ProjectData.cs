using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Siemens.Automation.Portal.Server.Administration
{
	/// <summary>
	/// Represents the data of a project save.
	/// Its serialized to JSON with Json.net
	/// </summary>
	[DataContract]
	internal sealed class ProjectData
	{
		/// <summary>
		/// Gets or sets the name of the user
		/// </summary>
		[JsonProperty("userName")]
		public string UserName
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the timestamp of the project save.
		/// </summary>
		[JsonProperty("dateTime")]
		public DateTime DateTime
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the save comment that the user entered.
		/// </summary>
		[JsonProperty("text")]
		public string Text
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the project version of the project.
		/// </summary>
		[JsonProperty("projectVersion")]
		public string ProjectVersion
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets whether commissioning mode was enabled.
		/// </summary>
		[JsonProperty("enableCommissionining")]
		public bool EnableCommissioning
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets whether this project has divergent data (TRUE) or non-divergent data (FALSE).
		/// </summary>
		[JsonProperty("enableDivergentData")]
		public bool? EnableDivergentData
		{
			get;
			set;
		}

		/// <summary>
		/// Parameterless constructor so the JSON deserializer can create an instance and fill the
		/// properties afterwards.
		/// </summary>
		public ProjectData()
		{
		}
        
		/// <summary>
		/// Initializes a new instance of the <see cref="ProjectData"/> class.
		/// </summary>
		/// <param name="text">The text</param>
		/// <param name="userName">The name of the user</param>
		/// <param name="dateTime">The date and time</param>
		/// <param name="projectVersion">The project version</param>
		/// <param name="enableCommissioning">If commissioning is enabled</param>
		/// <param name="enableDivergentData">Flag that indicates wether this project has divergent data (TRUE) or non-divergent data (FALSE)</param>
		public ProjectData(string text, string userName, DateTime dateTime, string projectVersion, bool enableCommissioning, bool? enableDivergentData)
		{
			UserName = userName;
			DateTime = dateTime;
			Text = text;
			ProjectVersion = projectVersion;
			EnableCommissioning = enableCommissioning;
			EnableDivergentData = enableDivergentData;
		}
	}
}
