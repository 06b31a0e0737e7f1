/*
 * Keeps stack items in an immutable array that AddStackItem replaces on each call. Callers holding
 * an earlier array never see it change.
 */
using System;
using System.Collections.Immutable;

namespace Siemens.Automation.Diagnostics.Client.Diagnostics.Client.UndoStack
{
    internal class UndoStackRepository : IUndoStackRepository
    {
        private ImmutableArray<StackItem> m_StackItems = ImmutableArray.Create<StackItem>();

        ImmutableArray<StackItem> IUndoStackRepository.StackItems => m_StackItems;

        public void AddStackItem(StackItem stackItem)
        {
            // Null is rejected before the stored array is replaced.
            if (stackItem == null)
            {
                throw new ArgumentNullException(nameof(stackItem));
            }

            m_StackItems = StackItem.EnqueueStack(m_StackItems, stackItem);
        }
    }
}
