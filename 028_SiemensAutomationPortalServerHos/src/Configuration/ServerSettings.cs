/*
 * Holds the server host's configuration and its default values, read and written as JSON by
 * Newtonsoft.Json. Enum settings are stored as names rather than numbers, and RevisionLimit is
 * stored under the JSON key "MaxRevisionCount". Reading RevisionLimit raises any stored value
 * below 1 to 1. Equality and hashing both use the same six setting properties, and ToString prints
 * every public property through reflection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Siemens.Automation.Multiuser.Communication.Common.Binding;
using Siemens.Automation.Multiuser.Communication.Common.PerformanceMonitoring;

namespace Siemens.Automation.Portal.Server.Host.Configuration
{
    internal class ServerSettings
    {
        #region MaxRevisionBoundaries
        /// <summary>
        /// Max revision limit boundary value
        /// </summary>
        internal const int MaxRevisionLimit = int.MaxValue;
        /// <summary>
        /// Min revision limit boundary value
        /// </summary>
        internal const int MinRevisionLimit = 1;
        #endregion

        /// <summary>
        /// Sets the same values as the DefaultValue attributes below, so a newly built object
        /// agrees with those declared defaults.
        /// </summary>
        public ServerSettings()
        {
            RepositoryPath = "";
            ServerPortNumber = 8735;
            BindingType = BindingType.NetTcpBinding;
            EnableDebugLog = false;
            PerformanceProfile = PerformanceProfile.Silent;
            RevisionLimit = 10;
        }

        [DefaultValue("")]
        public string RepositoryPath { get; set; }

        [DefaultValue(8735)]
        public int ServerPortNumber { get; set; }


        [DefaultValue(BindingType.NetTcpBinding)]
        [JsonConverter(typeof(StringEnumConverter))]
        public BindingType BindingType { get; set; }

        private bool m_EnableDebugLog;
        [DefaultValue(false)]
        public bool EnableDebugLog
        {
            get { return m_EnableDebugLog; }
            set { m_EnableDebugLog = value; }
        }

        [DefaultValue(PerformanceProfile.Silent)]
        [JsonConverter(typeof(StringEnumConverter))]
        public PerformanceProfile PerformanceProfile { get; set; }

        private int m_RevisionLimit;

        /// <summary>
        /// Serialized as "MaxRevisionCount", although ToString prints it under its property name.
        /// </summary>
        [DefaultValue(10)]
        [JsonProperty("MaxRevisionCount")]
        public int RevisionLimit
        {
            get
            {
                // A stored 0 or -5 both read as 1, and a stored 10 reads as 10; the backing field
                // itself is never changed.
                if (m_RevisionLimit <= MinRevisionLimit)
                {
                    return MinRevisionLimit;
                }
                else if (m_RevisionLimit > MaxRevisionLimit)
                {
                    return MaxRevisionLimit;
                }
                return m_RevisionLimit;
            }
            set { m_RevisionLimit = value; }
        }

        protected bool Equals(ServerSettings other)
        {
            // Compares the clamped RevisionLimit, so objects storing 0 and -3 are equal and also
            // hash the same.
            return String.Equals(RepositoryPath, other.RepositoryPath) && ServerPortNumber == other.ServerPortNumber && BindingType == other.BindingType && EnableDebugLog == other.EnableDebugLog && PerformanceProfile == other.PerformanceProfile && RevisionLimit == other.RevisionLimit;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact runtime type must match, so an instance of a derived class is never equal
            // to a plain ServerSettings.
            if (obj.GetType() != GetType()) return false;
            return Equals((ServerSettings)obj);
        }

        public override int GetHashCode()
        {
            // unchecked lets the repeated multiply by 397 wrap around on overflow instead of
            // throwing.
            unchecked {
                var hashCode = (RepositoryPath != null ? RepositoryPath.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ ServerPortNumber;
                hashCode = (hashCode * 397) ^ (int)BindingType;
                hashCode = (hashCode * 397) ^ EnableDebugLog.GetHashCode();
                hashCode = (hashCode * 397) ^ (int)PerformanceProfile;
                hashCode = (hashCode * 397) ^ RevisionLimit;
                return hashCode;
            }
        }

        public override string ToString()
        {
            // Values come from each property getter, so RevisionLimit appears already clamped.
            Dictionary<string, object> properties = GetType().GetProperties().Where(p => p.Name != "MaxRevisionLimit" ).ToDictionary(p => p.Name, p => p.GetValue(this, null));
            // The longest of the six names, "PerformanceProfile" at 18 characters, sets the
            // padding; "BindingType" gets 7 leading spaces so the colons line up.
            int maxKeyLength = properties.Keys.Max((s) => s.Length);
            return properties.Select((pair) => String.Format("{0} : {1}", pair.Key.PadLeft(maxKeyLength), pair.Value)).Aggregate(new StringBuilder(), (builder, s) => builder.AppendLine(s)).ToString();
        }
    }
}
