/*
 * Keeps a target observable collection filled with projections of the source items that pass a
 * predicate, and presents that target as this object's own collection. The constructor subscribes
 * to the source's add, remove and clear events, then replays the items already in the source
 * through the add handler. A dictionary pairs each accepted source item with its projection, so
 * that removals and clears in the source can find the matching target items. Every collection
 * member and event here forwards straight to the target, so direct calls change the target without
 * updating the dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.Contracts;

namespace Jaldelor.Dependency.Collections
{
  public sealed class CollectionSynchronizer<TSource, TTarget> : IObservableCollection<TTarget>
  {
    readonly IObservableEnumerable<TSource> Source;
    readonly IObservableCollection<TTarget> Target;
    readonly Func<TSource, Boolean> Predicate;
    readonly Func<TSource, TTarget> Selector;
    /// <summary>
    /// Holds only source items that passed the predicate, keyed by TSource's default equality;
    /// adding an already-mapped source item again makes Dictionary.Add throw ArgumentException.
    /// </summary>
    readonly IDictionary<TSource, TTarget> SourceToTargetMap;


    #region Constructors

    /// <summary>
    /// Uses a new, empty target collection owned by this synchronizer.
    /// </summary>
    public CollectionSynchronizer(IObservableEnumerable<TSource> source, Func<TSource, Boolean> predicate, Func<TSource, TTarget> selector)
      : this(source, new ObservableCollection<TTarget>(), predicate, selector)
    {
    }


    public CollectionSynchronizer(IObservableEnumerable<TSource> source, IObservableCollection<TTarget> target, Func<TSource, Boolean> predicate, Func<TSource, TTarget> selector)
    {
      Contract.Requires<ArgumentNullException>(source != null, "source != null");
      Contract.Requires<ArgumentNullException>(target != null, "target != null");
      Contract.Requires<ArgumentNullException>(predicate != null, "predicate != null");
      Contract.Requires<ArgumentNullException>(selector != null, "selector != null");

      Source = source;
      Target = target;
      Predicate = predicate;
      Selector = selector;
      SourceToTargetMap = new Dictionary<TSource, TTarget>();

      // The source holds these handlers, so it keeps this object reachable for as long as it stays
      // subscribed.
      Source.ItemAdded += OnParentItemAdded;
      Source.ItemRemoved += OnParentItemRemoved;
      Source.CollectionCleared += OnParentCollectionCleared;
      // Items already in the source come in by the same path as an added item.
      foreach(var item in Source)
        OnParentItemAdded(Source, new ValueEventArgs<TSource>(item));
    }

    #endregion

    #region Properties

    #region Count

    public Int32 Count { get { return Target.Count; } }

    #endregion


    #region IsReadOnly

    public Boolean IsReadOnly { get { return Target.IsReadOnly; } }

    #endregion

    #endregion

    #region Methods

    #region GetEnumerator

    public IEnumerator<TTarget> GetEnumerator() { return Target.GetEnumerator(); }

    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

    #endregion


    #region Add

    public void Add(TTarget item) { Target.Add(item); }

    #endregion


    #region Clear

    public void Clear() { Target.Clear(); }

    #endregion


    #region Contains

    public Boolean Contains(TTarget item) { return Target.Contains(item); }

    #endregion


    #region CopyTo

    public void CopyTo(TTarget[] array, Int32 arrayIndex) { Target.CopyTo(array, arrayIndex); }

    #endregion


    #region Remove

    public Boolean Remove(TTarget item) { return Target.Remove(item); }

    #endregion

    #endregion


    #region event CollectionChanged

    public event EventHandler<EventArgs> CollectionChanged
    {
      add { Target.CollectionChanged += value; }
      remove { Target.CollectionChanged -= value; }
    }


    /// <summary>
    /// The generic interface hides this event with its own EventHandler&lt;EventArgs&gt; version,
    /// so the cast is needed to reach the standard event on the target.
    /// </summary>
    event NotifyCollectionChangedEventHandler INotifyCollectionChanged.CollectionChanged
    {
      add { ((INotifyCollectionChanged)Target).CollectionChanged += value; }
      remove { ((INotifyCollectionChanged)Target).CollectionChanged -= value; }
    }


    public event EventHandler<ValueEventArgs<IEnumerable<TTarget>>> CollectionCleared
    {
      add { Target.CollectionCleared += value; }
      remove { Target.CollectionCleared -= value; }
    }


    public event EventHandler<ValueEventArgs<TTarget>> ItemAdded
    {
      add { Target.ItemAdded += value; }
      remove { Target.ItemAdded -= value; }
    }


    public event EventHandler<ValueEventArgs<TTarget>> ItemRemoved
    {
      add { Target.ItemRemoved += value; }
      remove { Target.ItemRemoved -= value; }
    }


    public event PropertyChangedEventHandler PropertyChanged
    {
      add { Target.PropertyChanged += value; }
      remove { Target.PropertyChanged -= value; }
    }

    #endregion

    #region Handling

    void OnParentCollectionCleared(Object sender, ValueEventArgs<IEnumerable<TSource>> e)
    {
      // Equal counts mean the target holds only mapped items, so a full Clear is used. Otherwise
      // only mapped values are removed: a target of 5 items with 3 mapped keeps the 2 added
      // directly.
      if(Target.Count == SourceToTargetMap.Count)
        Target.Clear();
      else
        Target.Remove(SourceToTargetMap.Values);
      // Emptied after the target so that later source additions can map the same items again.
      SourceToTargetMap.Clear();
    }


    void OnParentItemAdded(Object sender, ValueEventArgs<TSource> e)
    {
      // Rejected items are neither mapped nor added, so their later removal from the source is
      // ignored.
      if(!Predicate(e.Value))
        return;
      var target = Selector(e.Value);
      // The map is filled before the target, so a duplicate key throws before the target changes.
      SourceToTargetMap.Add(e.Value, target);
      Target.Add(target);
    }


    void OnParentItemRemoved(Object sender, ValueEventArgs<TSource> e)
    {
      TTarget target;
      // Source items that were never mapped have nothing to remove from the target.
      if(SourceToTargetMap.TryGetValue(e.Value, out target))
      {
        SourceToTargetMap.Remove(e.Value);
        Target.Remove(target);
      }
    }

    #endregion
  }
}
