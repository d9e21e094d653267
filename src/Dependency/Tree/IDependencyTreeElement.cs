/*
 * Tree element that reports value changes and takes its holder weakly.
 */
using System;

namespace Jaldelor.Dependency.Tree
{
  interface IDependencyTreeElement<THolder> : INotifyValueChanged
  {
    void UpdateHolderValue(WeakReference<THolder> holder);
  }
}
