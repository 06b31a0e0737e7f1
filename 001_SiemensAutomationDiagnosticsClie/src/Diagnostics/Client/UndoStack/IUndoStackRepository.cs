using System.Collections.Immutable;

namespace Siemens.Automation.Diagnostics.Client.Diagnostics.Client.UndoStack
{
    /// <summary>
    /// Keeps the undo stack of the running application.
    /// </summary>
    internal interface IUndoStackRepository
    {
        ImmutableArray<StackItem> StackItems { get; }

        void AddStackItem(StackItem stackItem);
    }
}
