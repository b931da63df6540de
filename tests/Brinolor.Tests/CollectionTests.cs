/*
 * Checks ObservableCollectionEx together with the read-only view that wraps it. Changes made while
 * notifications are muted must come out as a single Reset, raised with the view as its sender. The
 * view must also stay enumerable through the non-generic ICollection while another task keeps
 * writing to the source.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Brinolor.Tests
{
	public class CollectionTests
	{
		[Fact]
		public void Muted_changes_end_in_one_reset_seen_through_the_view()
		{
			var source = new ObservableCollectionEx<int>();
			var view = new SynchronizedReadOnlyObservableCollection<int>(source);
			var events = new List<NotifyCollectionChangedAction>();
			view.CollectionChanged += (s, e) => { Assert.Same(view, s); events.Add(e.Action); };

			// While muted, the three adds and the removal must raise nothing, and unmuting must
			// raise exactly one Reset.
			source.SupressNotification = true;
			source.AddRange(new[] { 3, 1, 2 });
			source.RemoveAt(0);
			Assert.Empty(events);
			source.SupressNotification = false;
			Assert.Equal(new[] { NotifyCollectionChangedAction.Reset }, events);

			source.Add(0);
			// Starting from 1,2, adding 0 gives 1,2,0, and sorting must give 0,1,2, which is
			// reported as a Reset.
			source.Sort((a, b) => a.CompareTo(b));
			Assert.Equal(new[] { 0, 1, 2 }, view);
			Assert.Equal(NotifyCollectionChangedAction.Reset, events.Last());
		}

		[Fact]
		public void View_enumerates_while_another_thread_writes()
		{
			var source = new ObservableCollectionEx<int>();
			var view = new SynchronizedReadOnlyObservableCollection<int>(source);
			var writer = Task.Run(() =>
			{
				for (int i = 0; i < 20000; i++)
				{
					source.Add(i);
					if (i % 3 == 0) source.RemoveAt(0);
				}
			});
			// The reader loops until the writer ends, so any throw during enumeration fails the
			// test, and Wait rethrows any failure in the writer.
			while (!writer.IsCompleted)
				foreach (object o in (System.Collections.ICollection)view) { }
			writer.Wait();
		}
	}
}
