/*
 * Adds click-to-sort to a ListView whose View is a GridView, and is driven entirely by attached
 * properties set in markup. Setting EnableSorting to true hooks the ListView's Loaded event. Once
 * it has loaded, an instance is created and stored on the ListView through the SortingBehaviour
 * attached property, and the first column flagged IsDefaultColumn is sorted ascending. That
 * instance listens for clicks bubbling up from the column headers, toggles the direction when the
 * same column is clicked again, rewrites the collection view's sort descriptions and swaps the
 * header arrow template. Setting EnableSorting back to false unhooks Loaded, disposes the instance
 * and clears the stored reference.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Siemens.Automation.UI.Common.WPF.View
{
    /// <summary>
    /// This class provides sortable functionality to a list view.
    /// </summary>
    public sealed class ListViewSortingBehaviour : IDisposable
    {
        #region Fields

        /// <summary>
        /// Names the item property a column sorts by. When it is left null, GetSortProperty falls
        /// back to the path of the column's DisplayMemberBinding.
        /// </summary>
        public static readonly DependencyProperty SortingPropertyProperty = DependencyProperty.RegisterAttached("SortingProperty", typeof(String), typeof(ListViewSortingBehaviour), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Marks the column sorted ascending when the ListView first loads. If several columns
        /// carry it, the first in column order wins; if none does, no initial sort is applied.
        /// </summary>
        public static readonly DependencyProperty IsDefaultColumnProperty = DependencyProperty.RegisterAttached("IsDefaultColumn", typeof(Boolean), typeof(ListViewSortingBehaviour), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Entry point of the behaviour: its change callback attaches or detaches sorting. Only
        /// ListView targets react; on any other element the callback returns without effect.
        /// </summary>
        public static readonly DependencyProperty EnableSortingProperty = DependencyProperty.RegisterAttached("EnableSorting", typeof(Boolean), typeof(ListViewSortingBehaviour), new UIPropertyMetadata(false, HandleEnableSortingPropertyChanged));

        /// <summary>
        /// Holds the per-ListView instance, so that the Loaded handler can detect an existing one
        /// and the disable path can find and dispose it.
        /// </summary>
        public static readonly DependencyProperty SortingBehaviourProperty = DependencyProperty.RegisterAttached("SortingBehaviour", typeof(ListViewSortingBehaviour), typeof(ListViewSortingBehaviour), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// The ListView whose header clicks this instance handles; it is set by the constructor and
        /// cleared by Dispose.
        /// </summary>
        private ListView m_ListView;

        /// <summary>
        /// Kept so that Dispose can pass RemoveHandler the same delegate instance that the
        /// constructor passed to AddHandler.
        /// </summary>
        private RoutedEventHandler m_EventHandler;

        /// <summary>
        /// The current sort column and direction. GetNewSortDirection compares a click against them
        /// to decide between toggling and starting at ascending, and SetSorting uses the column to
        /// clear its arrow when another column takes over.
        /// </summary>
        private GridViewColumn m_LastColumnSorted;

        private ListSortDirection m_LastDirection;

        #endregion Fields

        #region Static Methods
        /// <summary>
        /// The Get/Set pairs below are the static accessors WPF expects for attached properties.
        /// Each one rejects a null target with ArgumentNullException before touching the property.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters", Justification = "By design (attached property should only be able to be applied to this type)")]
        public static void SetSortingProperty(GridViewColumn element, String value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            element.SetValue(SortingPropertyProperty, value);
        }

        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters", Justification = "By design (attached property should only be able to be applied to this type)")]
        public static String GetSortingProperty(GridViewColumn element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            return (String)element.GetValue(SortingPropertyProperty);
        }

        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters", Justification = "By design (attached property should only be able to be applied to this type)")]
        public static void SetIsDefaultColumn(GridViewColumn element, Boolean value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            element.SetValue(IsDefaultColumnProperty, value);
        }

        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters", Justification = "By design (attached property should only be able to be applied to this type)")]
        public static Boolean GetIsDefaultColumn(GridViewColumn element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            return (Boolean)element.GetValue(IsDefaultColumnProperty);
        }

        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters", Justification = "By design (attached property should only be able to be applied to this type)")]
        public static void SetEnableSorting(ListView view, Boolean value)
        {
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }

            view.SetValue(EnableSortingProperty, value);
        }

        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters", Justification = "By design (attached property should only be able to be applied to this type)")]
        public static Boolean GetEnableSorting(ListView view)
        {
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }

            return (Boolean)view.GetValue(EnableSortingProperty);
        }

        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters", Justification = "By design (attached property should only be able to be applied to this type)")]
        public static void SetSortingBehaviour(ListView view, ListViewSortingBehaviour behaviour)
        {
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }

            view.SetValue(SortingBehaviourProperty, behaviour);
        }

        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters", Justification = "By design (attached property should only be able to be applied to this type)")]
        public static ListViewSortingBehaviour GetSortingBehaviour(ListView view)
        {
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }

            // The "as" cast yields null when no instance has been stored on this ListView.
            return view.GetValue(SortingBehaviourProperty) as ListViewSortingBehaviour;
        }

        private static void HandleEnableSortingPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            ListView listView = element as ListView;

            if (listView == null)
            {
                return;
            }

            if ((Boolean)e.NewValue == true)
            {
                // The event will be registered, too early, the
                // ListView (parent) is probably not visible, yet.
                listView.Loaded += new RoutedEventHandler(HandleListViewLoaded);
            }
            else
            {
                // Removing a handler that was never added has no effect, so disabling without an
                // earlier enable does nothing here.
                listView.Loaded -= new RoutedEventHandler(HandleListViewLoaded);
                ListViewSortingBehaviour lvsb = GetSortingBehaviour(listView);

                // Null when the ListView never loaded while enabled; in that case no header
                // handler exists to remove.
                lvsb?.Dispose();
                // Clearing the stored instance lets a later enable-and-load create a fresh one
                // instead of taking the early return in HandleListViewLoaded.
                SetSortingBehaviour(listView, null);
            }
        }

        /// <summary>
        /// This handler is invoked after the ListView is fully loaded.
        /// Now we can safely read/write all properties.
        /// </summary>
        private static void HandleListViewLoaded(object sender, RoutedEventArgs e)
        {
            ListView listView = sender as ListView;

            // Both a sender that is not a ListView and a ListView without a GridView end up as
            // null here.
            GridView gridView = listView?.View as GridView;

            if (gridView == null)
            {
                // Only Grid is supported
                return;
            }

            if (!GetEnableSorting(listView))
            {
                return;
            }

            ListViewSortingBehaviour lvsb = GetSortingBehaviour(listView);

            if (lvsb != null)
            {
                // Something weird is going on: the event
                // has been registered more than ones
                return;
            }

            lvsb = new ListViewSortingBehaviour(listView);

            SetSortingBehaviour(listView, lvsb);

            GridViewColumn defaultColumn = GetDefaultColumn(gridView);

            // With no default column, or with one that has no resolvable sort property, SetSorting
            // returns early and the list keeps its original order with no arrow.
            lvsb.SetSorting(defaultColumn, ListSortDirection.Ascending);
        }

        private static GridViewColumn GetDefaultColumn(GridView view)
        {
            return view.Columns.FirstOrDefault(GetIsDefaultColumn);
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Private, so instances come only from HandleListViewLoaded. AddHandler on the ListView
        /// catches ButtonBase.Click bubbling up from any button inside it, not only from headers,
        /// which is why HandleHeaderClick filters by the original source.
        /// </summary>
        private ListViewSortingBehaviour(ListView listView)
        {
            this.m_ListView = listView;
            this.m_EventHandler = new RoutedEventHandler(this.HandleHeaderClick);
            listView.AddHandler(ButtonBase.ClickEvent, this.m_EventHandler);
        }

        #endregion

        #region IDisposable
        public void Dispose()
        {
            this.m_ListView.RemoveHandler(ButtonBase.ClickEvent, this.m_EventHandler);

            this.m_ListView = null;
            this.m_EventHandler = null;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Does nothing when the column has no resolvable sort property. The previous sort, the
        /// arrow and the last-column state then stay unchanged.
        /// </summary>
        private void SetSorting(GridViewColumn column, ListSortDirection direction)
        {
            if (column == null)
            {
                return;
            }

            String sortBy = GetSortProperty(column);

            if (sortBy == null)
            {
                return;
            }

            Sort(sortBy, direction);

            // Replaces any HeaderTemplate the column had with the arrow template. The old template
            // is not restored; the property is only set to null when another column takes over.
            column.HeaderTemplate = this.GetDataTemplate(direction);

            // This is a reference comparison: clicking the same column again keeps its header and
            // only swaps the arrow set above.
            if (this.m_LastColumnSorted != null && this.m_LastColumnSorted != column)
            {
                // Remove arrow from previously sorted header
                this.m_LastColumnSorted.HeaderTemplate = null;
            }

            this.m_LastColumnSorted = column;
            this.m_LastDirection = direction;

        }

        /// <summary>
        /// FindResource searches upward from the ListView through the element resources and then
        /// the application resources, and throws if the key is not found.
        /// </summary>
        private DataTemplate GetDataTemplate(ListSortDirection direction)
        {
            if (direction == ListSortDirection.Ascending)
            {
                return this.m_ListView.FindResource("GridViewColumnHeaderTemplateArrowUp") as DataTemplate;
            }
            else
            {
                return this.m_ListView.FindResource("GridViewColumnHeaderTemplateArrowDown") as DataTemplate;
            }
        }

        private void HandleHeaderClick(Object sender, RoutedEventArgs e)
        {
            // Clicks from buttons inside item templates also reach this handler; they do not come
            // from a header and are ignored.
            GridViewColumnHeader header = e.OriginalSource as GridViewColumnHeader;

            if (header == null)
            {
                return;
            }

            // The Padding header fills the space to the right of the last column and belongs to no
            // real column.
            if (header.Role == GridViewColumnHeaderRole.Padding)
            {
                return;
            }

            // The direction has to be computed before SetSorting overwrites the last-column fields
            // it compares against.
            ListSortDirection direction = this.GetNewSortDirection(header.Column);
            this.SetSorting(header.Column, direction);
        }

        /// <summary>
        /// Resolution order is the explicit SortingProperty first, then the Path of a
        /// DisplayMemberBinding. A column that uses a CellTemplate and has no SortingProperty
        /// returns null and cannot be sorted.
        /// </summary>
        private String GetSortProperty(GridViewColumn column)
        {
            String value = GetSortingProperty(column);

            if (value == null)
            {
                Binding displayBinding = column.DisplayMemberBinding as Binding;

                if (displayBinding == null)
                {
                    return null;
                }

                PropertyPath path = displayBinding.Path;

                if (path == null)
                {
                    return null;
                }

                value = path.Path;
            }
            return value;
        }

        /// <summary>
        /// This method changes the specified sort descriptions of the underlying
        /// view. If the underlying view does not support live sorting, we do a
        /// manual refresh. Otherwise all changes will be returned immediately.
        /// </summary>
        /// <param name="sortBy">The sort description (expression)</param>
        /// <param name="direction">The sort direction (ascending, descending)</param>
        private void Sort(String sortBy, ListSortDirection direction)
        {
            // GetDefaultView returns null for a null ItemsSource; in that case the ListView's own
            // Items collection, which is itself an ICollectionView, is sorted.
            ICollectionView dataView = CollectionViewSource.GetDefaultView(this.m_ListView.ItemsSource) ?? this.m_ListView.Items;

            // Clearing first keeps a single sort key. Sorting by Name and then clicking Age gives
            // only Age, not Name followed by Age.
            dataView.SortDescriptions.Clear();

            dataView.SortDescriptions.Add(new SortDescription(sortBy, direction));

            dataView.Refresh();

            ICollectionViewLiveShaping lvs = dataView as ICollectionViewLiveShaping;

            // Live sorting keeps the order correct when a sorted property of an item changes
            // later. Views that cannot do live sorting get only the one-time sort above.
            if (lvs?.CanChangeLiveSorting == true)
            {
                lvs.LiveSortingProperties.Clear();
                lvs.LiveSortingProperties.Add(sortBy);
                lvs.IsLiveSorting = true;
            }
        }

        private ListSortDirection GetNewSortDirection(GridViewColumn column)
        {
            // Example: the first click on column A gives Ascending, a second click on A gives
            // Descending and a third gives Ascending again. Clicking B then starts B at Ascending,
            // whatever A's direction was.
            return column == this.m_LastColumnSorted
                ? this.m_LastDirection == ListSortDirection.Ascending
                    ? ListSortDirection.Descending
                    : ListSortDirection.Ascending
                : ListSortDirection.Ascending;
        }
        #endregion

    }
}
