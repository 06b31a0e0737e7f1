/*
 * Lets the user pick or type how many revisions the server keeps, and checks that input. Text
 * reaches SelectedText from the view or from the server's RevisionLimit, both at construction and
 * whenever MaxRevisionCountChanged fires. The OnPropertyChanged override parses that text and sets
 * SelectedValue, or sets it to -1 on failure, while recording the error message. IDataErrorInfo
 * then reports that message through the indexer and Error.
 */
using Siemens.Automation.Portal.Server.Configuration.BL;
using Siemens.Automation.UI.Common.ViewModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace Siemens.Automation.Portal.Server.Configuration.UI.ViewModel
{
    internal class RevisionLimitSelectionViewModel : NotifyObject, IDataErrorInfo
    {
        #region Properties

        /// <summary>
        /// Because the limit equals int.MaxValue, every number int.TryParse accepts passes the
        /// upper check, and "2147483648" is rejected because it fails to parse.
        /// </summary>
        public static int MaxRevisionLimit => int.MaxValue;

        public IReadOnlyList<int> PredefinedValues { get; }


        public static int DefaultRevisionLimit = 10;

        private string m_SelectedText;
        public string SelectedText
        {
            get { return m_SelectedText; }
            set
            {
                this.UpdateProperty(ref m_SelectedText, value, nameof(this.SelectedText));
            }
        }

        private int m_SelectedValue;
        public int SelectedValue
        {
            get { return m_SelectedValue; }
            set
            {
                this.UpdateProperty(ref m_SelectedValue, value, nameof(this.SelectedValue));
            }
        }

        private bool m_HasErrors;
        public bool HasErrors
        {
            get { return m_HasErrors; }
            set
            {
                this.UpdateProperty(ref m_HasErrors, value, nameof(this.HasErrors));
            }
        }
        #endregion

        private readonly IDictionary<string, string> m_Errors = new Dictionary<string, string>();

        public RevisionLimitSelectionViewModel(ServerConfigurator server)
        {
            // The offered values come out ascending as 1, 10, 100, 1000, int.MaxValue, and the
            // last one equals MaxRevisionLimit.
            this.PredefinedValues = new int[] { 1, 10, 100, 1000, int.MaxValue }.OrderBy(x => x).ToList();
            // The server's limit goes in as text, so server values and typed input take the same
            // parse path.
            this.SelectedText = server.CurrentState.RevisionLimit.ToString();

            // Subscribe to the event of changing revision limit
            server.CurrentState.MaxRevisionCountChanged += (s, e) =>
            {
                // The update runs as a task on the scheduler that
                // SyncContextTaskScheduler.GetCurrent() returns at the moment the event fires.
                Task.Factory.StartNew(() =>
                {
                    this.SelectedText = server.CurrentState.RevisionLimit.ToString();
                }, SyncContextTaskScheduler.GetCurrent());
            };
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            if (propertyName == nameof(this.SelectedText))
            {
                // For example, "25" gives SelectedValue 25 and clears the error, while "0", "-5"
                // and "abc" all take the error branch.
                if (int.TryParse(this.SelectedText, out int outputValue)
                    && outputValue >= 1 && outputValue <= MaxRevisionLimit)
                {
                    this.HasErrors = false;
                    // Null is stored instead of removing the key, and the indexer returns null,
                    // which IDataErrorInfo reads as no error.
                    m_Errors[nameof(this.SelectedText)] = null;
                    this.SelectedValue = outputValue;
                }
                else
                {
                    this.HasErrors = true;
                    m_Errors[nameof(this.SelectedText)] = "Invalid value";
                    // -1 marks invalid input because it lies below the accepted range, which
                    // starts at 1.
                    this.SelectedValue = -1;
                }
            }
            // Base runs last, so listeners on SelectedText see HasErrors and SelectedValue already
            // updated.
            base.OnPropertyChanged(propertyName);
        }

        public string this[string columnName]
        {
            get
            {
                // A column name with no entry leaves message null, which means no error for that
                // property.
                m_Errors.TryGetValue(columnName, out string message);
                return message;
            }
        }

        public string Error
        {
            get
            {
                // Error only mirrors HasErrors and returns a fixed message, rather than joining
                // the per-property entries.
                if (!this.HasErrors)
                {
                    return null;
                }
                return "Invalid value";
            }
        }
    }
}
