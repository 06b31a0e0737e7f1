namespace Siemens.Automation.Multiuser.Administration
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Siemens.Automation.Multiuser.Communication;
    using Siemens.Automation.Portal.Server.Administration.BL;

    /// <summary>
    /// Merges ChangeData for undoing.
    /// </summary>
    internal static class ChangeDataMerger
    {
        /// <summary>
        /// Merges ChangeData for undoing.
        /// </summary>
        /// <param name="changeData">The change data that shall be undone.</param>
        /// <returns>The data needed to undo.</returns>
        public static ChangeData[] MergeChangeDataForRollback(
            IEnumerable<ChangeData> changeData)
        {
            // Order inside each group follows the input order, which the transition table depends
            // on.
            var groups = GroupChangeData(changeData);
            var groupsMerged = groups.Select(MergeItems);
            // A null result means the changes of that object cancel out, for example Create
            // followed by Delete, so no undo step is needed.
            var withoutLocalRedudancies = groupsMerged.Where(c => c != null);
            return withoutLocalRedudancies.ToArray();
        }

        /// <summary>
        /// Folds a current combined change type with the next change. Rows are the current state,
        /// columns the next change, both indexed by the ChangeType enum value, so the enum order
        /// must match the row and column order.
        /// </summary>
        private class TransitionTable
        {
            private TransitionTable()
            {
            }

            public static readonly TransitionTable Value = new TransitionTable();

            /// <summary>
            /// Reading a FAIL entry throws InvalidChangeDataException, for example a Create after
            /// an Edit.
            /// </summary>
            public ChangeType? this[ChangeType currentState, ChangeType change] =>
                s_TransitionTable[(int)currentState][(int)change].ChangeType;

            private abstract class TableEntry
            {
                protected TableEntry()
                {
                }

                public abstract ChangeType? ChangeType { get; }
            }

            private class FailEntry : TableEntry
            {
                public override ChangeType? ChangeType
                {
                    get { throw new InvalidChangeDataException(); }
                }
            }

            private class NullEntry : TableEntry
            {
                public override ChangeType? ChangeType
                {
                    get { return null; }
                }
            }

            private class ChangeTypeEntry : TableEntry
            {
                public ChangeTypeEntry(ChangeType? changeType)
                {
                    ChangeType = changeType;
                }

                public override ChangeType? ChangeType { get; }
            }

            /// <summary>
            /// Marks an impossible sequence; throws when read.
            /// </summary>
            private static readonly TableEntry FAIL = new FailEntry();

            /// <summary>
            /// Marks a sequence that cancels out, giving no combined change.
            /// </summary>
            private static readonly TableEntry NULL = new NullEntry();

            private static readonly TableEntry Unknown = new ChangeTypeEntry(
                Communication.ChangeType.Unknown);

            private static readonly TableEntry User = new ChangeTypeEntry(
                Communication.ChangeType.User);

            private static readonly TableEntry Create = new ChangeTypeEntry(
                Communication.ChangeType.Create);

            private static readonly TableEntry Delete = new ChangeTypeEntry(
                Communication.ChangeType.Delete);

            private static readonly TableEntry Edit = new ChangeTypeEntry(
                Communication.ChangeType.Edit);

            /// <remarks>
            /// [StateIsNotNull][Change]
            /// </remarks>
            private static readonly TableEntry[][] s_TransitionTable = new[]
            {
                /*Unknown*/ new[] { Unknown, Unknown, FAIL, Delete, Unknown },
                /*User*/    new[] { Unknown, User, FAIL, Delete, User },
                /*Create*/  new[] { Create, Create, Create, NULL, Create },
                /*Delete*/  new[] { Delete, FAIL, Edit, Delete, FAIL },
                /*Edit*/    new[] { Unknown, User, FAIL, Delete, Edit }
            };
        }

        /// <summary>
        /// Groups the change data by <see cref="ChangeData.ObjectId"/>.
        /// </summary>
        /// <param name="changeData">The change data that shall be grouped.</param>
        /// <returns>The groups.</returns>
        private static IReadOnlyCollection<IReadOnlyList<ChangeData>> GroupChangeData(
            IEnumerable<ChangeData> changeData)
        {
            Dictionary<Guid, List<ChangeData>> changeDataGrouped =
                new Dictionary<Guid, List<ChangeData>>();

            // Uses a dictionary rather than LINQ GroupBy; each list keeps the order in which its
            // changes arrived.
            foreach (var change in changeData)
            {
                changeDataGrouped.GetOrAdd(change.ObjectId, () => new List<ChangeData>())
                    .Add(change);
            }

            return changeDataGrouped.Values;
        }

        /// <summary>
        /// Merges the change data of one object.
        /// </summary>
        /// <param name="changes">
        /// The changes that shall be merged.
        /// All changes must be associated with the same object.
        /// </param>
        /// <returns>
        /// A <see cref="ChangeData"/> with the
        /// <see cref="ChangeData.ObjectId"/> and
        /// <see cref="ChangeData.ObjectType"/> being taken from
        /// <paramref name="changes"/>,
        /// or null if no
        /// <see cref="ChangeData"/> is necessary.
        /// </returns>
        private static ChangeData MergeItems(
            IReadOnlyList<ChangeData> changes)
        {
            // changes is never empty here because every group holds at least one entry.
            var combinedChangeType = GetCombinedChangeType(changes);
            if (combinedChangeType == null)
            {
                return null;
            }

            return new ChangeData(
                changes[0].ObjectId,
                InvertChangeType((ChangeType)combinedChangeType),
                changes[0].ObjectName,
                changes[0].ObjectType);
        }

        /// <summary>
        /// Calculates the resulting <see cref="ChangeType"/>
        /// of <paramref name="changes"/> in their given order.
        /// </summary>
        /// <param name="changes">
        /// The changes whose types shall be combined.
        /// </param>
        /// <returns>
        /// The combined <see cref="ChangeType"/>
        /// or null if no combined
        /// <see cref="ChangeType"/> is necessary.
        /// </returns>
        private static ChangeType? GetCombinedChangeType(
            IReadOnlyList<ChangeData> changes)
        {
            // Important to do the first step outside the loop in case changes.Count == 1
            ChangeType? combinedChangeType = changes[0].ChangeType;

            foreach (var change in changes.Skip(1))
            {
                // After a cancellation, the next change starts a new sequence, so Create, Delete,
                // Edit yields Edit.
                combinedChangeType = combinedChangeType == null
                    ? change.ChangeType
                    : TransitionTable.Value[(ChangeType)combinedChangeType, change.ChangeType];
            }

            return combinedChangeType;
        }

        /// <summary>
        /// Inverts the <see cref="ChangeType"/>.
        /// </summary>
        /// <param name="changeType">The type that shall be inverted</param>
        /// <returns>The inverted type</returns>
        private static ChangeType InvertChangeType(
            ChangeType changeType)
        {
            switch (changeType)
            {
                // These types have no opposite and are undone as the same type.
                case ChangeType.User:
                case ChangeType.Unknown:
                case ChangeType.Edit:
                    return changeType;
                case ChangeType.Create:
                    return ChangeType.Delete;
                case ChangeType.Delete:
                    return ChangeType.Create;
                default:
                    // Any enum value not handled above, for example one added later, throws here.
                    throw new ArgumentOutOfRangeException(nameof(changeType), changeType, null);
            }
        }
    }
}
