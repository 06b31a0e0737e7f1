/*
 * Holds the extra metadata of a history record, which is stored as JSON text in
 * HistoryData.CustomData. FromHistoryData parses that text with Newtonsoft.Json, matching each
 * property to its JsonProperty key. The second constructor builds an instance directly from
 * values.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Siemens.Automation.Multiuser.Communication;

namespace Siemens.Automation.Multiuser.Administration.History
{
    [DataContract]
    internal sealed class CustomHistoryData
    {
        /// <summary>
        /// Gives the JSON deserializer a way to create an empty instance before it fills the
        /// properties.
        /// </summary>
        public CustomHistoryData()
        {
        }

        public CustomHistoryData(string text, string userName, DateTime dateTime, string projectVersion, bool isCommissioningEnabled, bool isDivergentDataEnabled, string computerName)
        {
            UserName = userName;
            DateTime = dateTime;
            Text = text;
            ProjectVersion = projectVersion;
            IsCommissioningEnabled = isCommissioningEnabled;
            IsDivergentDataEnabled = isDivergentDataEnabled;
            ComputerName = computerName;
        }

        [JsonProperty("userName")]
        public string UserName
        {
            get;
            set;
        }

        [JsonProperty("dateTime")]
        public DateTime DateTime
        {
            get;
            set;
        }

        [JsonProperty("text")]
        public string Text
        {
            get;
            set;
        }

        [JsonProperty("projectVersion")]
        public string ProjectVersion
        {
            get;
            set;
        }

        /// <summary>
        /// The JSON key for this flag is enableCommissionining exactly as written; if stored data
        /// has no such key, the flag stays false.
        /// </summary>
        [JsonProperty("enableCommissionining")]
        public bool IsCommissioningEnabled
        {
            get;
            set;
        }

        [JsonProperty("enableDivergentData")]
        public bool IsDivergentDataEnabled
        {
            get;
            set;
        }

        [JsonProperty("computerName")]
        public string ComputerName
        {
            get;
            set;
        }

        public static CustomHistoryData FromHistoryData(HistoryData historyData)
        {
            try
            {
                // Empty or null text gives null instead of an empty instance.
                // NullValueHandling.Ignore skips JSON nulls, so a null dateTime leaves DateTime at
                // its default instead of failing to convert.
                return string.IsNullOrEmpty(historyData.CustomData)
                    ? null
                    : JsonConvert.DeserializeObject<CustomHistoryData>(historyData.CustomData, new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    });
            }
            catch (JsonSerializationException)
            {
                // Text that cannot be mapped to this type also gives null. Other exception types
                // from the parser are not caught here and reach the caller.
                return null;
            }
        }
    }
}
