using System;
using System.Security.Principal;
using Newtonsoft.Json;

namespace Siemens.Automation.Multiuser.Server.Common.Security.Json
{
    /// <summary>
    /// Writes a SecurityIdentifier as its string form ("S-1-...") and reads it back, for access
    /// rules kept as JSON.
    /// </summary>
    public sealed class SecurityIdentifierJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => objectType == typeof(SecurityIdentifier);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return reader.TokenType == JsonToken.Null ? null : new SecurityIdentifier((string)reader.Value);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(((SecurityIdentifier)value)?.Value);
        }
    }
}
