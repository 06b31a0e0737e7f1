/*
 * Settings-file stores that persist certificates, confirmation settings and server addresses as
 * JSON arrays by delegating to JsonFileStore, plus a confirmation store that keeps nothing. Each
 * save replaces the whole file content with the given items. Each load returns the stored items,
 * or an empty sequence when there are none.
 */
using System.Collections.Generic;

using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

using Siemens.Automation.Multiuser.Administration;
using Siemens.Automation.Portal.Server.Administration._Internal;

namespace Siemens.Automation.Portal.Server.Administration
{
    internal class ConfirmationSetting
    {
        /// <summary>
        /// StringEnumConverter writes the confirmation name as its enum member name instead of its
        /// numeric value.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public ConfirmationName Name { get; set; }
        public bool SkipDialog { get; set; }
    }

    /// <summary>
    /// Certificate info objects are serialized as they are by Json.NET into the settings file given
    /// at construction.
    /// </summary>
    internal class JsonFileCertificateStore : JsonFileStore<CertificateInfo>, ICertificateStore
    {
        public JsonFileCertificateStore(SettingsFile settingsFile) : base(settingsFile)
        {
        }

        public void SaveCertificates(IEnumerable<CertificateInfo> certificates)
        {
            SaveItems(certificates);
        }

        public IEnumerable<CertificateInfo> LoadCertificates()
        {
            return LoadItems();
        }
    }

    internal class JsonFileConfirmationStore : JsonFileStore<ConfirmationSetting>, IConfirmationStore
    {
        public JsonFileConfirmationStore(SettingsFile settingsFile) : base(settingsFile)
        {
        }

        public void SaveConfirmations(IEnumerable<ConfirmationSetting> confirmations)
        {
            SaveItems(confirmations);
        }

        public IEnumerable<ConfirmationSetting> LoadConfirmations()
        {
            return LoadItems();
        }
    }

    internal class JsonFileServerStore : JsonFileStore<System.Uri>, IServerStore
    {
        public JsonFileServerStore(SettingsFile settingsFile) : base(settingsFile)
        {
        }

        public void SaveServerAddresses(IEnumerable<Siemens.Automation.Multiuser.Communication.ServerAddress> addresses)
        {
            // Only each address's Uri is persisted.
            SaveItems(System.Linq.Enumerable.Select(addresses, a => a.Uri));
        }

        public IEnumerable<Siemens.Automation.Multiuser.Communication.ServerAddress> LoadServerAddresses()
        {
            // Addresses are rebuilt from the stored Uris with null as the second constructor
            // argument. Because Select is deferred, new ServerAddress objects are created on every
            // enumeration of the result.
            return System.Linq.Enumerable.Select(LoadItems(), uri => new Siemens.Automation.Multiuser.Communication.ServerAddress(uri, null));
        }
    }

    /// <summary>
    /// Discards saved confirmations and always loads an empty sequence.
    /// </summary>
    internal class NullConfirmationStore : IConfirmationStore
    {
        public void SaveConfirmations(IEnumerable<ConfirmationSetting> confirmation)
        {
        }

        public IEnumerable<ConfirmationSetting> LoadConfirmations()
        {
            return System.Linq.Enumerable.Empty<ConfirmationSetting>();
        }
    }
}
