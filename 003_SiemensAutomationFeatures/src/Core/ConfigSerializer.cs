using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Siemens.Automation.FileIO;

namespace Siemens.Automation.Features.Core
{
	/// <summary>
	///   Provides functionality for serializing and deserializing a config files.
	/// </summary>
	internal static class ConfigSerializer
	{
		/// <summary>
		/// StringEnumConverter writes states by name, e.g. {"X":"Enabled"}, so the file does not
		/// depend on enum numbers.
		/// </summary>
		private static readonly JsonSerializerSettings s_JsonSerializerSettings = new JsonSerializerSettings
		{
			Formatting = Formatting.None,
			Converters = new List<JsonConverter>
			{
				new StringEnumConverter()
			}
		};

		/// <summary>
		///   Serializes the specified state dictionary to a file.
		/// </summary>
		/// <param name="configFile">The config file.</param>
		/// <param name="states">The states dictionary.</param>
		public static void Serialize(IWriteableFile configFile, IReadOnlyDictionary<string, FeatureState> states)
		{
			// Writes the whole dictionary as one unindented JSON object.
			using (var writer = new StreamWriter(configFile.OpenWrite()))
			{
				writer.Write(JsonConvert.SerializeObject(states, s_JsonSerializerSettings));
			}
		}

		/// <summary>
		///   Deserializes the dictionary (ID / state) from the specified config file.
		/// </summary>
		/// <param name="configFile">The config file.</param>
		/// <returns>The loaded dictionary.</returns>
		/// <remarks>
		///   If a feature ID is configured in the file that is not defined, it is ignored.
		/// </remarks>
		public static IReadOnlyDictionary<string, FeatureState> Deserialize(IFile configFile)
		{
			using (var reader = new StreamReader(configFile.OpenRead()))
			{
				var value = reader.ReadToEnd();

				try
				{
					// A file whose content is the JSON literal null deserializes to null and is
					// replaced by an empty dictionary, so callers always get a non-null result.
					return JsonConvert.DeserializeObject<Dictionary<string, FeatureState>>(value, s_JsonSerializerSettings) ?? new Dictionary<string, FeatureState>();
				}
				catch (JsonException)
				{
					// The file is not clean, but we don't want to churn here.
					// Instead, we return an empty dictionary.
					return new Dictionary<string, FeatureState>();
				}
			}
		}
	}
}
