using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.Contracts;
using System.Linq;

namespace Jaldelor.Dependency.Collections
{
    /// <summary>
    /// Describes an expression collection that allows us to notify of changes of its characteristics and its items.
    /// </summary>
    /// <typeparam name="T">
    /// The type of items that compose the <see cref="ObservableCollection"/>.
    /// </typeparam>
    public sealed class ObservableCollection<T> : IObservableCollection<T>
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ObservableCollection"/> already populated with the given <paramref name="values"/>.
        /// </summary>
        /// <param name="values">
        /// An array of elements of <typeparamref name="T"/>that are used to initialize the collection.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="values"/> is null.
        /// </exception>
        public ObservableCollection(IEnumerable<T> values)
        {
            Contract.Requires<ArgumentNullException>(values != null);
            // The wrapped collection keeps raising the standard change notice used by the explicit
            // interface event.
            Collection = new System.Collections.ObjectModel.ObservableCollection<T>(values);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ObservableCollection"/> already populated with the given <paramref name="values"/>.
        /// </summary>
        /// <param name="values">
        /// An array of elements of <typeparamref name="T"/>that are used to initialize the collection.
        /// </param>
        public ObservableCollection(params T[] values)
            : this(values.AsEnumerable())
        {
        }

        #endregion Constructor

        #region Properties

        private readonly System.Collections.ObjectModel.ObservableCollection<T> Collection;

        #endregion Properties

        #region Events

        /// <summary>
        /// Occurs whenever the <see cref="ObservableCollection"/> changes.
        /// </summary>
        public event EventHandler<EventArgs> CollectionChanged;

        /// <summary>
        /// Occurs whenever the <see cref="ObservableCollection"/> items are cleared.
        /// </summary>
        public event EventHandler<ValueEventArgs<IEnumerable<T>>> CollectionCleared;

        /// <summary>
        /// Occurs whenever an item is added to the <see cref="ObservableCollection"/>.
        /// </summary>
        public event EventHandler<ValueEventArgs<T>> ItemAdded;

        /// <summary>
        /// Occurs whenever an item is removed from the <see cref="ObservableCollection"/>.
        /// </summary>
        public event EventHandler<ValueEventArgs<T>> ItemRemoved;

        /// <summary>
        /// Forwards to the wrapped collection, so handlers here get its standard notices and not
        /// the typed events below.
        /// </summary>
        event NotifyCollectionChangedEventHandler INotifyCollectionChanged.CollectionChanged
        {
            add { Collection.CollectionChanged += value; }
            remove { Collection.CollectionChanged -= value; }
        }

        /// <summary>
        /// Occurs whenever a property of the <see cref="ObservableCollection"/> changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Events

        #region Methods [Member Accessors]

        /// <summary>
        /// Gets the number of elements contained in the <see cref="ObservableCollection"/>.
        /// </summary>
        public int Count
        {
            get { return Collection.Count; }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="ObservableCollection"/> is read-only.
        /// </summary>
        public bool IsReadOnly
        {
            get { return false; }
        }

        #endregion Methods [Member Accessors]

        #region Methods

        /// <summary>
        /// Returns an <see cref="System.Collections.Generic.IEnumerator"/> that iterates through the <see cref="ObservableCollection"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="System.Collections.Generic.IEnumerator"/> object that can be used to iterate through the <see cref="ObservableCollection"/>.
        /// </returns>
        public IEnumerator<T> GetEnumerator()
        {
            return Collection.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Adds an item to the <see cref="ObservableCollection"/>.
        /// </summary>
        /// <param name="item">
        /// The object to add to the <see cref="ObservableCollection"/>.
        /// </param>
        public void Add(T item)
        {
            // The item is added before any event, so handlers already see it in the collection.
            Collection.Add(item);

            // Order is item event, then general change, then Count; handlers relying on order must
            // keep this sequence.
            ItemAdded.Raise(this, item);
            CollectionChanged.Raise(this);
            PropertyChanged.Raise(this, "Count");
        }

        /// <summary>
        /// Removes all items from the <see cref="ObservableCollection"/>.
        /// </summary>
        public void Clear()
        {
            // Clearing an empty collection raises nothing.
            if (Collection.Count == 0)
            {
                return;
            }

            // The items are copied out before clearing so the cleared event can hand them to
            // handlers.
            var items = new T[Collection.Count];
            Collection.CopyTo(items, 0);
            Collection.Clear();

            CollectionCleared.Raise(this, items);
            CollectionChanged.Raise(this);
            PropertyChanged.Raise(this, "Count");
        }

        /// <summary>
        /// Determines whether the <see cref="ObservableCollection"/> contains a specific <paramref name="item"/>.
        /// </summary>
        /// <param name="item">
        /// An element of <typeparamref name="T"/> to locate in the <see cref="ObservableCollection"/>.
        /// </param>
        /// <returns>
        /// Whether the item was found in the <see cref="ObservableCollection"/>.
        /// </returns>
        public bool Contains(T item)
        {
            return Collection.Contains(item);
        }

        /// <summary>
        /// Copies the elements of the <see cref="ObservableCollection"/> to an <see cref="Array"/>, starting at a particular array index.
        /// </summary>
        /// <param name="array">
        /// One-dimensional <see cref="System.Array"/> that is the destination of the elements copied from <see cref="ObservableCollection"/>. 
        /// The <see cref="System.Array"/> must have zero-based indexing.
        /// </param>
        /// <param name="arrayIndex">
        /// The zero-based index in array at which copying begins.
        /// </param>
        public void CopyTo(T[] array, int arrayIndex)
        {
            Collection.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Removes the first occurrence of a specific item from the <see cref="ObservableCollection"/>.
        /// </summary>
        /// <param name="item">
        /// The object to remove from the <see cref="ObservableCollection"/>.
        /// </param>
        /// <returns>
        /// Whether <paramref name="item"/> was successfully removed from the <see cref="ObservableCollection"/>. 
        /// This method also returns false if <paramref name="item"/> is not found in the original <see cref="ObservableCollection"/>.
        /// </returns>
        public bool Remove(T item)
        {
            bool result = Collection.Remove(item);

            // Nothing is raised when the item was not found.
            if (result)
            {
                ItemRemoved.Raise(this, item);
                CollectionChanged.Raise(this);
                PropertyChanged.Raise(this, "Count");
            }

            return result;
        }

        #endregion Methods
    }
}
