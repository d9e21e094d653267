/*
 * Wraps an observable enumerable and forwards every event subscription, removal and enumeration to
 * it, holding no state beyond that reference. Handlers are attached to the wrapped object itself,
 * so they are called with whatever sender it raises with, and removing one needs the same delegate
 * that was added.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.Contracts;

namespace Jaldelor.Dependency.Collections
{
    internal sealed class ObservableEnumerable<T> : IObservableEnumerable<T>
    {
        public ObservableEnumerable(IObservableEnumerable<T> collection)
        {
            Contract.Requires<ArgumentNullException>(collection != null);

            Collection = collection;
        }

        private readonly IObservableEnumerable<T> Collection;

        /// <summary>
        /// The typed event passes straight through to the wrapped enumerable.
        /// </summary>
        public event EventHandler<EventArgs> CollectionChanged
        {
            add { Collection.CollectionChanged += value; }
            remove { Collection.CollectionChanged -= value; }
        }

        /// <summary>
        /// The standard notice, hidden by the typed one, is reached through a cast to its interface.
        /// </summary>
        event NotifyCollectionChangedEventHandler INotifyCollectionChanged.CollectionChanged
        {
            // This class lists only IObservableEnumerable<T>, so that interface must include
            // INotifyCollectionChanged, and the cast cannot fail for a non-null wrapped object.
            add { ((INotifyCollectionChanged)Collection).CollectionChanged += value; }
            remove { ((INotifyCollectionChanged)Collection).CollectionChanged -= value; }
        }

        public event EventHandler<ValueEventArgs<IEnumerable<T>>> CollectionCleared
        {
            add { Collection.CollectionCleared += value; }
            remove { Collection.CollectionCleared -= value; }
        }

        public event EventHandler<ValueEventArgs<T>> ItemAdded
        {
            add { Collection.ItemAdded += value; }
            remove { Collection.ItemAdded -= value; }
        }

        public event EventHandler<ValueEventArgs<T>> ItemRemoved
        {
            add { Collection.ItemRemoved += value; }
            remove { Collection.ItemRemoved -= value; }
        }

        /// <summary>
        /// Items come straight from the wrapped object's enumerator, so they reflect its contents
        /// at the time of enumeration.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            return Collection.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
