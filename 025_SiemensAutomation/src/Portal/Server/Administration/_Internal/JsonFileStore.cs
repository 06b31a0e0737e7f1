/*
 * Base class for stores that keep a list of T in a SettingsFile as one indented JSON array,
 * overwritten whole on each save.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;

namespace Siemens.Automation.Portal.Server.Administration._Internal
{
	internal abstract class JsonFileStore<T>
	{
		private readonly SettingsFile m_SettingsFile;

		public JsonFileStore(SettingsFile settingsFile)
		{
			if (settingsFile == null)
			{
				throw new ArgumentNullException(nameof(settingsFile));
			}

			m_SettingsFile = settingsFile;
		}

		public void SaveItems(IEnumerable<T> items)
		{
			// ToArray enumerates the items once, so a lazy sequence is serialized as a plain JSON
			// array.
			string text = JsonConvert.SerializeObject(items.ToArray(), Formatting.Indented);
			m_SettingsFile.WriteAllText(text);
		}

		public IEnumerable<T> LoadItems()
		{
			string text;
			if (!m_SettingsFile.TryReadAllText(out text))
			{
				return Enumerable.Empty<T>();
			}

			try
			{
				return JsonConvert.DeserializeObject<T[]>(text);
			}
			catch (JsonSerializationException)
			{
				// Content that cannot be mapped onto T[] is treated like a missing file.
				return Enumerable.Empty<T>();
			}
		}
	}
}
