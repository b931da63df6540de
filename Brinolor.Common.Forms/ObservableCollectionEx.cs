/*
 * Each mutation override holds the SyncRoot lock around the base change, and the mute flag filters
 * notifications in OnCollectionChanged and OnPropertyChanged. Snapshot copies the items under the
 * same lock, and the read-only wrapper enumerates that copy. ObservableCollection raises its
 * events from inside InsertItem and the other base methods, so handlers run while the lock is
 * held.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Brinolor
{
	/// <summary>
	/// ObservableCollection whose notifications can be muted; unmuting raises one Reset. Writes are
	/// locked on SyncRoot so that SynchronizedReadOnlyObservableCollection can take snapshots.
	/// </summary>
	public class ObservableCollectionEx<T> : ObservableCollection<T>
	{
		private bool mSupressNotification;

		public ObservableCollectionEx( )
		{
		}

		internal object SyncRoot
		{
			get { return ( (ICollection) this ).SyncRoot; }
		}

		public bool SupressNotification
		{
			get { return mSupressNotification; }
			set
			{
				// Only a change from muted to unmuted raises Reset; setting true twice, or false
				// while already false, raises nothing.
				bool was = mSupressNotification;
				mSupressNotification = value;
				if( was && !value )
					RaiseReset( );
			}
		}

		/// <summary>
		/// Each item goes through Add, so while unmuted every item raises its own Add event; muting
		/// around a large range gives one Reset instead.
		/// </summary>
		public void AddRange( IEnumerable<T> t_Items )
		{
			foreach( T item in t_Items )
				Add( item );
		}

		public void Sort( Comparison<T> t_Comparison )
		{
			// The cast depends on Items being the List<T> that Collection<T>'s default constructor
			// creates. Sorting that list directly raises no events for the moves, so Reset is
			// raised after the lock is released.
			lock( SyncRoot )
			{
				( (List<T>) Items ).Sort( t_Comparison );
			}
			RaiseReset( );
		}

		public int RemoveWhere( Func<T, bool> t_Predicate )
		{
			int removed = 0;
			// Walking from the end keeps the indices of items not yet visited valid after
			// RemoveAt; in [a, b, a], removing a takes index 2 and then 0 and returns 2. The
			// predicate runs outside any lock, and each RemoveAt takes the lock on its own.
			for( int i = Count - 1; i >= 0; i-- )
			{
				if( t_Predicate( this[ i ] ) )
				{
					RemoveAt( i );
					removed++;
				}
			}
			return removed;
		}

		internal T[ ] Snapshot( )
		{
			lock( SyncRoot )
			{
				// Copying under the lock gives a consistent array even while another thread
				// writes.
				T[ ] copy = new T[ Items.Count ];
				Items.CopyTo( copy, 0 );
				return copy;
			}
		}

		private void RaiseReset( )
		{
			OnPropertyChanged( new PropertyChangedEventArgs( "Count" ) );
			OnPropertyChanged( new PropertyChangedEventArgs( "Item[]" ) );
			OnCollectionChanged( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Reset ) );
		}

		protected override void InsertItem( int index, T item )
		{
			lock( SyncRoot )
				base.InsertItem( index, item );
		}

		protected override void RemoveItem( int index )
		{
			lock( SyncRoot )
				base.RemoveItem( index );
		}

		protected override void SetItem( int index, T item )
		{
			lock( SyncRoot )
				base.SetItem( index, item );
		}

		protected override void MoveItem( int oldIndex, int newIndex )
		{
			lock( SyncRoot )
				base.MoveItem( oldIndex, newIndex );
		}

		protected override void ClearItems( )
		{
			lock( SyncRoot )
				base.ClearItems( );
		}

		protected override void OnCollectionChanged( NotifyCollectionChangedEventArgs e )
		{
			if( !mSupressNotification )
				base.OnCollectionChanged( e );
		}

		protected override void OnPropertyChanged( PropertyChangedEventArgs e )
		{
			if( !mSupressNotification )
				base.OnPropertyChanged( e );
		}
	}
}
