/*
 * Wraps a RevisionNote from the communication layer as an INote, passing its author, UTC creation
 * date and text straight through; the wrapped note is required and cannot be replaced.
 */
using System;
using Siemens.Automation.Multiuser.Communication;

namespace Siemens.Automation.Multiuser.Administration.History
{
    internal class Note : INote
    {
        private readonly RevisionNote m_Note;

        public Note(RevisionNote note)
        {
            if (note == null)
            {
                throw new ArgumentNullException("note");
            }

            m_Note = note;
        }

        public string CreatedBy
        {
            get { return m_Note.CreatedBy; }
        }

        public DateTime CreationDateUtc
        {
            get { return m_Note.CreationDateUtc; }
        }

        public string Text
        {
            get { return m_Note.Text; }
        }
    }
}
