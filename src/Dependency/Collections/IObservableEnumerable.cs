using System.Collections.Generic;


namespace Jaldelor.Dependency.Collections
{
  /// <summary>
  /// A sequence that notifies of its changes, so a live query can take it as its source.
  /// </summary>
  public interface IObservableEnumerable<T> : IEnumerable<T>, INotifyCollectionChanged<T>
  {
  }
}
