/*
 * Holds one revision note: revision number, author name, creation time and text, as a plain class
 * with no serialization attributes.
 */
using System;

namespace Siemens.Automation.Project.Server.ServiceContract
{
    public class RevisionNoteDo
    {
        public int Revision
        {
            get;
            set;
        }

        public string CreatedBy
        {
            get;
            set;
        }

        public DateTime CreationDateUtc
        {
            get;
            set;
        }

        public string Text
        {
            get;
            set;
        }
    }
}
