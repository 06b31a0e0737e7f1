/*
 * Holds the identifying data of one report as bindable properties: the bundle and report Guids,
 * version, build definition, reason, stack hash and category number. Every setter passes its
 * backing field by reference, the new value and a lambda pointing at the property itself to the
 * inherited UpdateProperty helper, so no setter writes a field directly.
 */
using System;

namespace Siemens.Automation.Diagnostics.Report.Viewer.Common.ViewModel
{
    /// <summary>
    /// Until set, the Guids are Guid.Empty, the strings null and CategoryId 0.
    /// </summary>
    public class ReportViewModelBase : NotifyObject
    {
        private Guid m_ReportBundleId;
        private Guid m_ReportId;
        private string m_Version;
        private string m_BuildDefinition;
        private string m_Reason;
        private string m_StackHash;
        private int m_CategoryId;

        public Guid ReportBundleId
        {
            get
            {
                return m_ReportBundleId;
            }
            set
            {
                // The lambda refers to the property rather than to a string, so a rename carries
                // through to the name given to UpdateProperty.
                UpdateProperty(ref m_ReportBundleId, value, () => ReportBundleId);
            }
        }

        public Guid ReportId
        {
            get
            {
                return m_ReportId;
            }
            set
            {
                UpdateProperty(ref m_ReportId, value, () => ReportId);
            }
        }

        public string Version
        {
            get
            {
                return m_Version;
            }
            set
            {
                UpdateProperty(ref m_Version, value, () => Version);
            }
        }

        public string BuildDefinition
        {
            get
            {
                return m_BuildDefinition;
            }
            set
            {
                UpdateProperty(ref m_BuildDefinition, value, () => BuildDefinition);
            }
        }

        public string Reason
        {
            get
            {
                return m_Reason;
            }
            set
            {
                UpdateProperty(ref m_Reason, value, () => Reason);
            }
        }

        public string StackHash
        {
            get
            {
                return m_StackHash;
            }
            set
            {
                UpdateProperty(ref m_StackHash, value, () => StackHash);
            }
        }

        public int CategoryId
        {
            get
            {
                return m_CategoryId;
            }
            set
            {
                UpdateProperty(ref m_CategoryId, value, () => CategoryId);
            }
        }
    }
}
