/*
 * Holds per-dialog skip flags in memory, loaded once from an IConfirmationStore and written back
 * as a whole whenever one flag actually changes. Listeners learn of each change through
 * ConfirmationSettingChanged before the store is written.
 */
namespace Siemens.Automation.Multiuser.Administration
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Siemens.Automation.Portal.Server.Administration;

    internal class ConfirmationManager : IConfirmationManager
    {
        private readonly IConfirmationStore m_ConfirmationStore;

        private readonly IDictionary<ConfirmationName, bool> m_SkipDialog;

        public event EventHandler<ConfirmationSettingChangedEventArgs> ConfirmationSettingChanged;
        
        public ConfirmationManager(IConfirmationStore confirmationStore)
        {
            if (confirmationStore == null)
            {
                throw new ArgumentNullException(nameof(confirmationStore));
            }

            this.m_ConfirmationStore = confirmationStore;
            // Duplicate names in the loaded settings make ToDictionary throw an ArgumentException.
            this.m_SkipDialog = this.m_ConfirmationStore.LoadConfirmations().ToDictionary(x => x.Name, x => x.SkipDialog);
        }

        public bool LoadConfirmationSetting(ConfirmationName confirmationName)
        {
            // A name with no stored entry counts as false, so the dialog is not skipped.
            return this.m_SkipDialog.ContainsKey(confirmationName) && this.m_SkipDialog[confirmationName];
        }

        public void SaveConfirmationSetting(ConfirmationName confirmationName, bool skipDialog)
        {
            // Because a missing name already reads as false, saving false for it adds no entry,
            // raises no event and writes nothing.
            if (this.LoadConfirmationSetting(confirmationName) != skipDialog)
            {
                this.m_SkipDialog[confirmationName] = skipDialog;
                this.ConfirmationSettingChanged?.Invoke(
                    this,
                    new ConfirmationSettingChangedEventArgs(confirmationName, skipDialog));

                // The whole dictionary is written, not only the changed entry.
                this.m_ConfirmationStore.SaveConfirmations(
                    this.m_SkipDialog.Select(
                        kvp => new ConfirmationSetting { Name = kvp.Key, SkipDialog = kvp.Value }));
            }
        }
    }
}
