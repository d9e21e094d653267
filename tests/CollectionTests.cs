/*
 * Tests ObservableCollection's notices, the live queries built over it, and the extension helpers
 * for collections, sequences and strings. Each test builds a small collection or array, changes
 * it, and then checks either the order of recorded notices or the resulting sequence.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Jaldelor.Dependency.Collections;
using Xunit;

namespace Jaldelor.Tests
{
	public class CollectionTests
	{
		[Fact]
		public void CollectionRaisesEveryNoticeAndNothingForAMissingItemOrAnEmptyClear()
		{
			var items = new ObservableCollection<int>(1);
			var log = new List<string>();
			((INotifyCollectionChanged)items).CollectionChanged += (s, e) => log.Add(e.Action.ToString());
			items.ItemAdded += (s, e) => log.Add("added " + e.Value);
			items.ItemRemoved += (s, e) => log.Add("removed " + e.Value);
			items.CollectionCleared += (s, e) => log.Add("cleared " + string.Join(",", e.Value));
			items.CollectionChanged += (s, e) => log.Add("changed");
			// Handlers are attached in this order, and the log shows that order for each change:
			// the standard notice's action first, then the specific notice, then the collection's
			// own CollectionChanged, then Count.
			items.PropertyChanged += (s, e) => log.Add(e.PropertyName);

			items.Add(2);
			items.Remove(1);
			// Neither the missed Remove(5) nor the second Clear of an already empty collection
			// adds anything to the log. The expected log therefore holds three groups of four
			// entries: one for Add, one for Remove and one for the first Clear.
			Assert.False(items.Remove(5));
			items.Clear();
			items.Clear();

			// The clear reports "cleared 2" because after Add(2) and Remove(1) only 2 is left.
			Assert.Equal(new[] { "Add", "added 2", "changed", "Count", "Remove", "removed 1", "changed", "Count", "Reset", "cleared 2", "changed", "Count" }, log);
		}

		[Fact]
		public void QueryFollowsAddRemoveAndClearAndIgnoresAFilteredOutItem()
		{
			var items = new ObservableCollection<int>(1, 2);
			var query = from x in items where x > 1 select x * 10;
			// Select with no selector gives a live copy that holds every item unchanged.
			var all = items.Select();

			items.Add(3);
			// Removing 1 changes nothing in the query, because 1 never passed the x > 1 filter.
			items.Remove(1);
			Assert.Equal(new[] { 20, 30 }, query);
			Assert.Equal(new[] { 2, 3 }, all);
			items.Remove(2);
			Assert.Equal(new[] { 30 }, query);
			items.Clear();

			Assert.Empty(query);
			Assert.Empty(all);
		}

		[Fact]
		public void ConcatFollowsBothSourcesAndClearsOnlyTheClearedSourcesItems()
		{
			var first = new ObservableCollection<int>(1, 2);
			var second = new ObservableCollection<int>(3);
			// Starts as 2, 3: 1 is filtered out of first, and first's items come before second's.
			var both = first.Where(x => x > 1).Concat(second.Select(x => x));

			second.Add(4);
			first.Add(5);
			Assert.Equal(new[] { 2, 3, 4, 5 }, both);
			// Clearing second drops only 3 and 4 from the concatenation, leaving first's 2 and 5
			// in their order.
			second.Clear();
			Assert.Equal(new[] { 2, 5 }, both);
			first.Clear();

			Assert.Empty(both);
		}

		[Fact]
		public void AddAndRemoveManyRefuseWhatTheyCannotDoAndRemoveStopsAtTheFirstMiss()
		{
			// Typed as ICollection<int> so that the multi-item Add and Remove extensions are the
			// ones called.
			ICollection<int> items = new List<int> { 1 };

			items.Add(2, 3);
			items.Add((IEnumerable<int>)new[] { 4 });
			Assert.Throws<ArgumentNullException>(() => items.Add(4, 5));
			Assert.True(items.Remove(1, 2));
			Assert.Throws<ArgumentNullException>(() => items.Remove(new[] { 9 }));
			// Traced: the list is 3, 4 here; the first 3 is removed, the second 3 misses, so
			// Remove stops and returns false with 4 left in place.
			Assert.False(items.Remove((IEnumerable<int>)new[] { 3, 3, 4 }));

			Assert.Equal(new[] { 4 }, items);
		}

		[Fact]
		public void ForEachSequenceEqualAndHasSense()
		{
			var seen = new List<int>();
			new[] { 1, 2 }.ForEach(seen.Add);

			Assert.Equal(new[] { 1, 2 }, seen);
			Assert.True(new[] { 1, 2 }.SequenceEqual(new[] { "1", "2" }, (n, s) => n.ToString() == s));
			// The comparer always agrees, yet the result is false because the lengths differ.
			Assert.False(new[] { 1, 2 }.SequenceEqual(new[] { "1" }, (n, s) => true));
			Assert.False(new[] { 1 }.SequenceEqual(new[] { "2" }, (n, s) => n.ToString() == s));
			Assert.True("a".HasSense());
			// HasSense is false for a string of only whitespace, as it is for null below.
			Assert.False(" ".HasSense());
			Assert.False(((string)null).HasSense());
		}
	}
}
