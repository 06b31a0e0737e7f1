using System.Collections.Immutable;
using System.Xml;

namespace Siemens.Automation.Diagnostics.Client.Diagnostics.Client.UndoStack
{
    /// <summary>
    /// One command on the undo stack of the running application. The report program's undo stack
    /// plug-in (UndoStackWriter) reads these items as StackItem elements under an UndoStack root.
    /// </summary>
    internal sealed class StackItem
    {
        public string CommandId { get; set; }

        public string UndoAction { get; set; }

        public string CommandResult { get; set; }

        public ProjectData Project { get; set; }

        /// <summary>
        /// Returns the stack with the item added at its end.
        /// </summary>
        public static ImmutableArray<StackItem> EnqueueStack(ImmutableArray<StackItem> stack, StackItem item)
        {
            return stack.Add(item);
        }

        /// <summary>
        /// Writes the item in the form the undo stack plug-in reads.
        /// </summary>
        public void WriteTo(XmlWriter writer)
        {
            writer.WriteStartElement("StackItem");
            writer.WriteElementString("CommandId", CommandId ?? string.Empty);
            writer.WriteElementString("UndoAction", UndoAction ?? string.Empty);
            writer.WriteElementString("CommandResult", CommandResult ?? string.Empty);
            writer.WriteStartElement("WorkingContextHierachy");
            writer.WriteStartElement("WorkingContext");
            writer.WriteElementString("ProjectName", Project.ProjectName ?? string.Empty);
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
    }
}
