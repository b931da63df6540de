/*
 * Contains, enumeration and CopyTo each work on a fresh copy from Snapshot, the indexer locks for
 * a single read, and Count reads without a lock. Events from the source are raised again with this
 * wrapper as sender.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Brinolor
{
	/// <summary>
	/// Read-only live view over an ObservableCollectionEx. Enumeration walks a snapshot taken under
	/// the source's lock, so writers on other threads do not break it. Notifications are passed on.
	/// </summary>
	public class SynchronizedReadOnlyObservableCollection<T> : IReadOnlyList<T>, ICollection, INotifyCollectionChanged, INotifyPropertyChanged
	{
		private readonly ObservableCollectionEx<T> mSource;

		public event NotifyCollectionChangedEventHandler CollectionChanged;
		public event PropertyChangedEventHandler PropertyChanged;

		public SynchronizedReadOnlyObservableCollection( ObservableCollectionEx<T> t_Source )
		{
			// The forwarding lambdas capture this and are never removed, so the source keeps the
			// wrapper alive for as long as the source lives.
			mSource = t_Source ?? throw new ArgumentNullException( nameof( t_Source ) );
			( (INotifyCollectionChanged) mSource ).CollectionChanged += ( s, e ) => CollectionChanged?.Invoke( this, e );
			( (INotifyPropertyChanged) mSource ).PropertyChanged += ( s, e ) => PropertyChanged?.Invoke( this, e );
		}

		public int Count
		{
			// Count is read without the lock, so it can change before a following indexer call;
			// indexing Count - 1 can throw if an item is removed in between.
			get { return mSource.Count; }
		}

		public T this[ int index ]
		{
			get
			{
				lock( mSource.SyncRoot )
					return mSource[ index ];
			}
		}

		public bool Contains( T t_Item )
		{
			// Array.IndexOf uses default equality, and each call copies the whole list.
			return Array.IndexOf( mSource.Snapshot( ), t_Item ) >= 0;
		}

		public IEnumerator<T> GetEnumerator( )
		{
			return ( (IEnumerable<T>) mSource.Snapshot( ) ).GetEnumerator( );
		}

		IEnumerator IEnumerable.GetEnumerator( )
		{
			return GetEnumerator( );
		}

		void ICollection.CopyTo( Array array, int index )
		{
			mSource.Snapshot( ).CopyTo( array, index );
		}

		bool ICollection.IsSynchronized
		{
			get { return true; }
		}

		object ICollection.SyncRoot
		{
			get { return mSource.SyncRoot; }
		}
	}
}
