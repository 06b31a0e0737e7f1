using System;

namespace Siemens.Automation.Multiuser.Administration
{
    /// <summary>
    /// Event arguments for confirmation setting changes.
    /// </summary>
    public class ConfirmationSettingChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConfirmationSettingChangedEventArgs" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="newValue">The new value.</param>
        public ConfirmationSettingChangedEventArgs(ConfirmationName name, bool newValue)
        {
            // Carries the value the setting now has, raised only when it actually changed.
            this.Name = name;
            this.NewValue = newValue;
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public ConfirmationName Name { get; }

        /// <summary>
        /// Gets the new value.
        /// </summary>
        public bool NewValue { get; }
    }
}
