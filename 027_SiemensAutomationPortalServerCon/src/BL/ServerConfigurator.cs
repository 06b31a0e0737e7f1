using System;

namespace Siemens.Automation.Portal.Server.Configuration.BL
{
    /// <summary>
    /// The server configuration being edited, as far as the view-models read it (the
    /// configuration tool's business layer was not shipped). Reading and writing the server's
    /// config file is the server program's own (023 ConfigFile, 028 ServerSettings); a host sets
    /// <see cref="ServerConfigurationState.RevisionLimit"/> from ServerSettings.RevisionLimit.
    /// </summary>
    public class ServerConfigurator
    {
        public ServerConfigurationState CurrentState { get; } = new ServerConfigurationState();
    }

    public class ServerConfigurationState
    {
        // The server's default (ServerSettings, key "MaxRevisionCount").
        private int m_RevisionLimit = 10;

        /// <summary>
        /// Raised, on the setting thread, when the revision limit changes.
        /// </summary>
        public event EventHandler MaxRevisionCountChanged;

        public int RevisionLimit
        {
            get { return m_RevisionLimit; }
            set
            {
                if (m_RevisionLimit == value)
                {
                    return;
                }

                m_RevisionLimit = value;
                MaxRevisionCountChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
