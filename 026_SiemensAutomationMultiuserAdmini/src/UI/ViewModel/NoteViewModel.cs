/*
 * Presents one note for display and shows its creation time in local time, telling the view to
 * refresh that time when the system time changes.
 */
using System;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
	public class NoteViewModel : ViewModelBase
	{
		public string CreatedBy { get { return m_Note.CreatedBy; } }

		public DateTime CreationDate { get { return m_Note.CreationDateUtc.ToLocalTime(); } }

		public string Text { get { return m_Note.Text; } }

		public NoteViewModel(ISystemTimeWatcher timeWatcher, INote note)
		{
			if (timeWatcher == null)
			{
				throw new ArgumentNullException(nameof(timeWatcher));
			}

			if (note == null)
			{
				throw new ArgumentNullException(nameof(note));
			}

			m_Note = note;

			// Local time depends on the system clock and time zone, so the property is raised
			// again whenever the watcher reports a change.
			timeWatcher.TimeChanged += (s, e) => OnPropertyChanged(nameof(CreationDate));
		}

		private readonly INote m_Note;
	}
}
