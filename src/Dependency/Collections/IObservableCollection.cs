using System.Collections.Generic;
using System.ComponentModel;


namespace Jaldelor.Dependency.Collections
{
  /// <summary>
  /// A collection that notifies of its changes and of its Count.
  /// </summary>
  public interface IObservableCollection<T> : ICollection<T>, IObservableEnumerable<T>, INotifyPropertyChanged
  {
  }
}
