/*
 * Tree of dot-separated hierarchy names in which each node holds an index into one static,
 * process-wide list of trace filter levels. Add consumes the name one segment at a time and
 * creates missing nodes. A new node's level comes from an explicit value for the final segment,
 * else from an '@'-qualified sibling, else from the parent, else Error.
 * GetTraceFilterLevelListIndex walks the same path and returns the stored index, or -1.
 * SetTraceFilterLevelListIndex writes a new level into a node, all its descendants and its
 * same-named '@' siblings. Children are kept sorted by name so BinarySearch can find them.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;

namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
    /// <summary>
    /// [Internal use only!]
    /// The HierarchyItem class handles the structure of the services architecture in the trace system
    /// and keeps the trace level of the services up to date.
    /// </summary>
    internal class HierarchyItem : IComparable
    {
        #region Data Member

        /// <summary>
        /// Single segment of the full name, never null; it is the only thing compared, hashed and
        /// searched on.
        /// </summary>
        readonly string m_Name;
        /// <summary>
        /// Sorted children, created on the first Add; null until then.
        /// </summary>
        ArrayList m_Children;

        /// <summary>
        /// Index in s_TraceFilterList for instance this
        /// If this HierarchyItem does not correspond to a trace filter level, m_Index is -1
        /// </summary>
        readonly int m_Index = -1;

        /// <summary>
        /// Starting capacity of the shared level list; the list grows past it as nodes are added.
        /// </summary>
        const int s_TraceMetaInitialCapacity = 100;

        /// <summary>
        /// List of trace levels which can be addressed by index.
        /// </summary>
        private static ArrayList s_TraceFilterList = ArrayList.Synchronized(new ArrayList(s_TraceMetaInitialCapacity));

        /// <summary>
        /// Guards only reads and swaps of the list reference; the list itself is a synchronized
        /// wrapper.
        /// </summary>
        static object s_LockObject = new object();

        #endregion

        /// <summary>
        /// [Internal use only!]
        /// </summary>
        public static ArrayList TraceFilterList
        {
            get
            {
                // Returns the current list, which ClearInternalTraceFilterList may replace with a
                // new one.
                lock (s_LockObject)
                {
                    return s_TraceFilterList;
                }
            }
        }

        /// <summary>
        /// [Internal use only!]
        /// </summary>
        internal HierarchyItem() : this(null)
        {
        }

        /// <summary>
        /// '.' separates path segments, and '@' separates a tracer name from a class qualifier
        /// within one segment.
        /// </summary>
        const char c_HierarchyTagSeparator = '.';
        const char c_AmbiguousTracerClassNameQualifier = '@';
        char[] namespaceSeparator = new char[] { c_HierarchyTagSeparator };

        /// <summary>
        /// Builds a node without a level index. It is used for the root and as a search key for
        /// BinarySearch, and it adds nothing to the shared list.
        /// </summary>
        internal HierarchyItem(string name)
        {
            if (name == null)
            {
                m_Name = "";
            }
            else
            {
                m_Name = name;
            }
            m_Index = -1;
            m_Children = null;
        }

        /// <summary>
        /// Each named node built here appends its level to the shared list and keeps the position,
        /// so indices are assigned in creation order.
        /// </summary>
        internal HierarchyItem(string name, int traceFilterLevel)
        {
            if (name == null)
            {
                m_Name = "";
                m_Index = -1;
            }
            else
            {
                name.IndexOf(c_HierarchyTagSeparator);
                m_Name = name;
                m_Index = TraceFilterList.Add(traceFilterLevel);
            }
            m_Children = null;
        }

        internal int Add(string name, int traceFilterLevel)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name", "The parameter name is null");
            }
            if (name.Length == 0)
            {
                throw new ArgumentException("The parameter 'name' must not be empty.");
            }

            int index = -1;
            int findIndex = -1;
            // Splits off the first segment; name now holds the rest, or null when this segment is
            // the last.
            string subHierarchyName = ExtractSubHierarchyName(ref name);

            // check if node already exists
            if (m_Children == null)
            {
                // A new child list is empty, so findIndex stays -1 and the insert below goes to
                // position ~(-1) = 0.
                m_Children = new ArrayList();
            }
            else
            {
                var hierarchyName = new HierarchyItem(subHierarchyName);

                // Check if child is already registered
                findIndex = m_Children.BinarySearch(hierarchyName);
                if (findIndex > -1)
                {
                    //Child has already been registered so move on to it with remaining name.
                    var child = (HierarchyItem) m_Children[findIndex];
                    // An existing node keeps its level; only its index is returned, or the rest of
                    // the path is added below it.
                    if (name == null)
                    {
                        index = child.m_Index;
                    }
                    else
                    {
                        index = child.Add(name, traceFilterLevel);
                    }
                    return index;
                }
            }

            var tfl = (int)TraceFilterLevel.None;
            // The explicit level is used only for the final segment. Intermediate nodes always
            // inherit.
            if (traceFilterLevel != tfl && name == null)
            {
                tfl = traceFilterLevel;
            }
            else
            {
                int indexOfAmbiguousTracerClassNameQualifier = subHierarchyName.IndexOf(c_AmbiguousTracerClassNameQualifier);
                // A final segment "Name@Qualifier" with no explicit level takes its level from a
                // sibling named "Name" that has an index.
                if (name == null && indexOfAmbiguousTracerClassNameQualifier > -1)
                {
                    string ambiguousTracerClassNameHierarchyWithQualifier = subHierarchyName.Substring(0, indexOfAmbiguousTracerClassNameQualifier);
                    var hierarchy = new HierarchyItem(ambiguousTracerClassNameHierarchyWithQualifier);

                    int index1 = m_Children.BinarySearch(hierarchy);
                    if (index1 > -1)
                    {
                        var child = (HierarchyItem) m_Children[index1];
                        if (child.m_Index > -1)
                        {
                            //Use trace filter level from trace component with same name and ambiguous class name
                            tfl = (int) TraceFilterList[child.m_Index];
                        }
                    }
                }

                // Falls back to the parent's level, or to Error below the root, which has index
                // -1.
                if (tfl == (int)TraceFilterLevel.None)
                {
                    //If parent exists use its index ...
                    if (m_Index > -1)
                    {
                        tfl = (int) TraceFilterList[m_Index];
                    }
                    else
                    {
                        // ... otherwise use trace filter level Error
                        tfl = (int)TraceFilterLevel.Error;
                    }
                }
            }

            // The constructor appends tfl to the shared list; the node is inserted at its sorted
            // position.
            var child1 = new HierarchyItem(subHierarchyName, tfl);
            m_Children.Insert(~findIndex, child1);

            //Register with remaining name
            if (name == null)
            {
                index = child1.m_Index;
            }
            else
            {
                index = child1.Add(name, traceFilterLevel);
            }

            return index;
        }
        
        /// <summary>
        /// [Internal use only!]
        /// </summary>
        internal int GetTraceFilterLevelListIndex(string name)
        {
            // Returns -1 for an empty name, or when any segment of the path is not registered.
            if (name == null || name.Length == 0)
            {
                return -1;
            }

            int index = -1;
            int findIndex = -1;
            string subHierarchyName = ExtractSubHierarchyName(ref name);
            if (m_Children != null)
            {
                var child = new HierarchyItem(subHierarchyName);

                // Check if child is registered
                findIndex = m_Children.BinarySearch(child);
                if (findIndex > -1)
                {
                    var outputChild = (HierarchyItem) m_Children[findIndex];
                    if (name == null)
                    {
                        index = outputChild.m_Index;
                    }
                    else
                    {
                        index = outputChild.GetTraceFilterLevelListIndex(name);
                    }
                }
            }
            return index;
        }

        /// <summary>
        /// [Internal use only!]
        /// </summary>
        internal void SetTraceFilterLevelListIndex(string name, int traceFilterLevel)
        {
            // A None level is rejected, so every level set here or passed to descendants is a real
            // level.
            if (name == null)
            {
                throw new ArgumentNullException("name", "The parameter 'name' can not be null");
            }
            if (name.Length == 0)
            {
                throw new ArgumentException("The parameter 'name' can not be empty.");
            }
            if (traceFilterLevel == (int)TraceFilterLevel.None)
            {
                throw new ArgumentException("no valid trace filter level passed (traceFilterLevel == TraceFilterLevel.None).");
            }
            // The full name is kept because ExtractSubHierarchyName shortens name, and Add needs
            // the whole path.
            var originalName = name;
            int findIndex = -1;
            string subHierarchyName = ExtractSubHierarchyName(ref name);
            if (m_Children != null)
            {
                var child = new HierarchyItem(subHierarchyName);

                // Check if child is registered
                findIndex = m_Children.BinarySearch(child);
                if (findIndex > -1)
                {
                    var outputChild = (HierarchyItem) m_Children[findIndex];
                    if (name == null)
                    {
                        // Final segment found: sets its own level, every descendant's level, and
                        // the levels of siblings named "segment@..." under this node.
                        TraceFilterList[outputChild.m_Index] = traceFilterLevel;
                        outputChild.UpdateAllChildren(traceFilterLevel);
                        UpdateChildrenWithSameName(subHierarchyName, traceFilterLevel);
                    }
                    else
                    {
                        outputChild.SetTraceFilterLevelListIndex(name, traceFilterLevel);
                    }
                    return;
                }
            }
            //Add node if it doesn't exist
            Add(originalName, traceFilterLevel);
            if (name == null)
            {
                // When the created node was a direct child, its '@'-qualified siblings get the
                // level too.
                UpdateChildrenWithSameName(originalName, traceFilterLevel);
            }
        }

        /// <summary>
        /// [Internal use only!]
        /// </summary>
        [SuppressMessage("Siemens.Design", "DES1002:FieldStaticUsedOutsideStaticConstructor", Justification = "Necessary for testing")]
        internal static void ClearInternalTraceFilterList()
        {
            lock (s_LockObject)
            {
                // Replaces the shared list with a new empty one, so new indices start at 0 again.
                s_TraceFilterList = ArrayList.Synchronized(new ArrayList(s_TraceMetaInitialCapacity));
            }
        }

        #region operators

        /// <summary>
        /// [Internal use only!]
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is HierarchyItem)
            {
                var hierarchyItem = (HierarchyItem) obj;
                // Uses string CompareTo, which is culture-sensitive; all sorting and searching of
                // children follows this order.
                return m_Name.CompareTo(hierarchyItem.m_Name);
            }
            throw new ArgumentException("object is not a HierarchyItem");
        }

        /// <summary>
        /// [Internal use only!]
        /// </summary>
        public static bool operator ==(HierarchyItem hierarchyItem1, HierarchyItem hierarchyItem2)
        {
            //we dont care about 2 HierarchyItmes are the same HierarchyItme or are equal
            return (hierarchyItem1.CompareTo(hierarchyItem2) == 0);
        }

        /// <summary>
        /// [Internal use only!]
        /// </summary>
        public static bool operator !=(HierarchyItem hierarchyItem1, HierarchyItem hierarchyItem2)
        {
            return (hierarchyItem1.CompareTo(hierarchyItem2) != 0);
        }

        /// <summary>
        /// [Internal use only!]
        /// </summary>
        public static bool operator <(HierarchyItem hierarchyItem1, HierarchyItem hierarchyItem2)
        {
            return (hierarchyItem1.CompareTo(hierarchyItem2) < 0);
        }

        /// <summary>
        /// [Internal use only!]
        /// </summary>
        public static bool operator >(HierarchyItem hierarchyItem1, HierarchyItem hierarchyItem2)
        {
            return (hierarchyItem1.CompareTo(hierarchyItem2) > 0);
        }

        /// <summary>
        /// [Internal use only!]
        /// </summary>
        public static bool operator <=(HierarchyItem hierarchyItem1, HierarchyItem hierarchyItem2)
        {
            return (hierarchyItem1.CompareTo(hierarchyItem2) <= 0);
        }

        /// <summary>
        /// [Internal use only!]
        /// </summary>
        public static bool operator >=(HierarchyItem hierarchyItem1, HierarchyItem hierarchyItem2)
        {
            return (hierarchyItem1.CompareTo(hierarchyItem2) >= 0);
        }

        /// <summary>
        /// [Internal use only!]
        /// </summary>
        public override bool Equals(object obj)
        {
            return (obj is HierarchyItem && this.CompareTo(obj) == 0);
        }

        /// <summary>
        /// [Internal use only!]
        /// </summary>
        public override int GetHashCode()
        {
            // Hash from the name, the same field Equals compares.
            return m_Name.GetHashCode();
        }

        #endregion

        string ExtractSubHierarchyName(ref string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name", "The parameter name is not initialized.");
            }
            if (name.Length == 0)
            {
                throw new ArgumentException("The parameter name is empty.");
            }

            // Splits at the first '.' only. "A.B.C" returns "A" and leaves "B.C". Both "A" and
            // "A." return "A" and leave null.
            string[] nameParts = name.Split(namespaceSeparator, 2);
            if (nameParts.Length == 2)
            {
                if (nameParts[1].Length == 0)
                {
                    name = null;
                }
                else
                {
                    name = nameParts[1];
                }
            }
            else
            {
                name = null;
            }

            return nameParts[0];
        }

        void UpdateAllChildren(int traceFilterLevel)
        {
            if (traceFilterLevel == (int)TraceFilterLevel.None)
            {
                throw new ArgumentException("no valid trace filter level passed (traceFilterLevel == TraceFilterLevel.None).");
            }
            if (m_Children != null)
            {
                for (int i = 0; i < m_Children.Count; i++)
                {
                    var child = (HierarchyItem) m_Children[i];
                    // Every child was created through Add, so each one has a valid index into the
                    // shared list.
                    TraceFilterList[child.m_Index] = traceFilterLevel;
                    child.UpdateAllChildren(traceFilterLevel);
                }
            }
        }

        /// <summary>
        /// Operates on this node's children, which exist whenever the callers reach it. For
        /// tracerName "Foo", children "Foo@A" and "Foo@B" get the level, while "Foo" and "FooBar"
        /// do not, since their '@' position is not 3.
        /// </summary>
        void UpdateChildrenWithSameName(string tracerName, int traceFilterLevel)
        {
            if (tracerName == null)
            {
                throw new ArgumentNullException("tracerName", "The parameter 'tracerName' must not be null");
            }
            if (tracerName.Length == 0)
            {
                throw new ArgumentException("The parameter 'tracerName' must not be empty.");
            }
            if (traceFilterLevel == (int) TraceFilterLevel.None)
            {
                throw new ArgumentException("no valid trace filter level passed (traceFilterLevel == TraceFilterLevel.None).");
            }

            int indexOfAmbiguousTracerClassNameQualifier = tracerName.IndexOf(c_AmbiguousTracerClassNameQualifier);
            // A name that already carries a qualifier has no qualified siblings to update.
            if (indexOfAmbiguousTracerClassNameQualifier != -1)
            {
                return;
            }
            
            bool foundExactMatch = false;
            IEnumerator enumerator = m_Children.GetEnumerator();
            // Matching names are expected to be adjacent in sorted order, so the scan stops at the
            // first non-matching child after a match.
            while (enumerator.MoveNext())
            {
                var child = (HierarchyItem) enumerator.Current;
                if (child.m_Name.StartsWith(tracerName))
                {
                    indexOfAmbiguousTracerClassNameQualifier = child.m_Name.IndexOf(c_AmbiguousTracerClassNameQualifier);
                    if (tracerName.Length == indexOfAmbiguousTracerClassNameQualifier)
                    {
                        //Exact match
                        TraceFilterList[child.m_Index] = traceFilterLevel;
                        foundExactMatch = true;
                    }
                    else if (foundExactMatch)
                    {
                        //update all matching components with the right name before ClassName and length.
                        //Abort if the first component which should be changed is reached
                        return;
                    }
                }
                else if (foundExactMatch)
                {
                    //All matching components are updated.
                    break;
                }
            }
        }
    }
}
