namespace Siemens.Automation.Multiuser.Powertools.Utilities.Settings
{
    /// <summary>
    /// The settings of the current user, one value per key.
    /// </summary>
    internal interface IAppSettings
    {
        void Save(string sourceKey, object source);

        /// <summary>
        /// The value stored under the key; null when there is none.
        /// </summary>
        object Load(string targetKey);

        void Remove(string sourceKey);
    }
}
