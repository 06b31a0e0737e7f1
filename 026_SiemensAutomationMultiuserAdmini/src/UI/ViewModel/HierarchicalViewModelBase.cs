/*
 * Lifts error and busy state from child view models up to a parent node. The generic class keeps
 * registered children in a set and listens to their PropertyChanged events. When a child reports
 * HasErrors or IsBusy, it recomputes HasChildNodeErrors or IsChildNodeBusy over all children.
 * Built with includeChildErrors, it also copies each child's later error entries into its own
 * Errors collection. The non-generic base joins these child flags with the node's own, so
 * HasErrors and IsBusy are true when the node itself or any child is.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Siemens.Automation.UI.Common.ViewModel;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
	public abstract class HierarchicalViewModelBase<T> : HierarchicalViewModelBase where T : ViewModelBase
	{
		/// <summary>
		/// Fixed at construction, so children are subscribed to and unsubscribed from their error
		/// collections consistently.
		/// </summary>
		private readonly bool      m_IncludeChildErrors;
		/// <summary>
		/// A set, so registering the same child twice attaches its handlers only once.
		/// </summary>
		private readonly HashSet<T> m_Items = new HashSet<T>();

		protected HierarchicalViewModelBase( bool includeChildErrors = false )
		{
			m_IncludeChildErrors = includeChildErrors;
		}

		protected void RegisterItem( T item )
		{
			// Add returns false for a child already registered, which skips a second subscription.
			if ( m_Items.Add( item ) )
			{
				item.PropertyChanged += HandleChildViewModelPropertyChanged;

				if ( m_IncludeChildErrors )
				{
					item.Errors.CollectionChanged += HandleChildErrorsChanged;
					item.Errors.CollectionReset += HandleChildErrorsCollectionReset;
				}
			}
		}

		protected void UnregisterItem( T item )
		{
			if ( m_Items.Remove( item ) )
			{
				// The property handler and, if attached, the error collection handlers are
				// detached here.
				item.PropertyChanged -= HandleChildViewModelPropertyChanged;

				if ( m_IncludeChildErrors )
				{
					item.Errors.CollectionChanged -= HandleChildErrorsChanged;
					item.Errors.CollectionReset -= HandleChildErrorsCollectionReset;
				}
			}

			// Error and busy state are recomputed over the remaining children.
			HasChildNodeErrors = m_Items.Any( x => x.HasErrors );
			IsChildNodeBusy = m_Items.Any( x => x.IsBusy );
		}

		protected void UnregisterAllItems()
		{
			foreach ( T item in m_Items )
			{
				item.PropertyChanged -= HandleChildViewModelPropertyChanged;

				if ( m_IncludeChildErrors )
				{
					item.Errors.CollectionChanged -= HandleChildErrorsChanged;
					item.Errors.CollectionReset -= HandleChildErrorsCollectionReset;
				}
			}
			// The set is cleared after the loop, because changing it while enumerating would
			// throw.
			m_Items.Clear();
			HasChildNodeErrors = false;
		}

		/// <summary>
		/// Keeps Errors in step with one child's error collection. Move and Reset actions fall
		/// through the switch without any change. Cleared entries are removed by
		/// HandleChildErrorsCollectionReset instead.
		/// </summary>
		private void HandleChildErrorsChanged( object sender, NotifyCollectionChangedEventArgs e )
		{
			switch ( e.Action )
			{
				case NotifyCollectionChangedAction.Add:
					foreach ( ErrorViewModel errorViewModel in e.NewItems ) { Errors.Add( errorViewModel ); }
					break;
				case NotifyCollectionChangedAction.Remove:
					foreach ( ErrorViewModel errorViewModel in e.OldItems ) { Errors.Remove( errorViewModel ); }
					break;
				case NotifyCollectionChangedAction.Replace:
					foreach ( ErrorViewModel errorViewModel in e.OldItems ) { Errors.Remove( errorViewModel ); }
					foreach ( ErrorViewModel errorViewModel in e.NewItems ) { Errors.Add( errorViewModel ); }
					break;
			}
		}

		/// <summary>
		/// A reset lists the entries it dropped in RemovedItems, and each is taken out of Errors.
		/// </summary>
		private void HandleChildErrorsCollectionReset( object sender, CollectionResetEventArgs<ErrorViewModel> e )
		{
			foreach ( ErrorViewModel errorViewModel in e.RemovedItems )
			{
				Errors.Remove( errorViewModel );
			}
		}

		private void HandleChildViewModelPropertyChanged( object sender, PropertyChangedEventArgs e )
		{
			// The flag is recomputed over all children rather than read from the sender. If one
			// child clears its errors while another still has some, HasChildNodeErrors stays true.
			if ( e.PropertyName == nameof( HasErrors ) )
			{
				HasChildNodeErrors = m_Items.Any( x => x.HasErrors );
			}
			else if ( e.PropertyName == nameof(IsBusy) )
			{
				IsChildNodeBusy = m_Items.Any( x => x.IsBusy );
			}
		}
	}

	public abstract class HierarchicalViewModelBase : ViewModelBase
	{
		private bool    m_HasThisNodeErrors;
		private bool    m_HasChildNodeErrors;
		private bool    m_IsChildNodeBusy;

		protected HierarchicalViewModelBase( )
		{
		}

		public bool HasThisNodeErrors
		{
			get { return m_HasThisNodeErrors; }
			set { UpdateProperty( ref m_HasThisNodeErrors, value ); }
		}

		public bool HasChildNodeErrors
		{
			get { return m_HasChildNodeErrors; }
			set { UpdateProperty( ref m_HasChildNodeErrors, value ); }
		}

		/// <summary>
		/// Writing HasErrors sets only HasThisNodeErrors. Setting it to false while a child has
		/// errors still reads back true.
		/// </summary>
		[DependsOn(nameof(HasThisNodeErrors), nameof(HasChildNodeErrors))]
		public override bool HasErrors
		{
			get { return HasThisNodeErrors || HasChildNodeErrors; }
			set
			{
				HasThisNodeErrors = value;
			}
		}

		/// <summary>
		/// Reads the base class's IsBusy, so it reflects only this node's own busy state, with
		/// children left out.
		/// </summary>
		[DependsOn( nameof( BusyIndicatorCount ) )]
		public bool IsThisNodeBusy => base.IsBusy;

		public bool IsChildNodeBusy
		{
			get
			{
				return m_IsChildNodeBusy;
			}
			protected set
			{
				UpdateProperty( ref m_IsChildNodeBusy, value );
			}
		}

		/// <summary>
		/// True when this node is busy itself or any registered child is busy.
		/// </summary>
		[DependsOn( nameof(BusyIndicatorCount), nameof(IsChildNodeBusy) )]
		public override bool IsBusy
		{
			get { return IsThisNodeBusy || IsChildNodeBusy; }
		}
	}
}
