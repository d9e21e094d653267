/*
 * Extends standard collection-change notification with typed events for one added or removed item,
 * and for a clear carrying the cleared items.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;


namespace Jaldelor.Dependency.Collections
{
  public interface INotifyCollectionChanged<T> : INotifyCollectionChanged
  {
    new event EventHandler<EventArgs> CollectionChanged;

    event EventHandler<ValueEventArgs<IEnumerable<T>>> CollectionCleared;

    event EventHandler<ValueEventArgs<T>> ItemAdded;

    event EventHandler<ValueEventArgs<T>> ItemRemoved;
  }
}
