/*
 * Tree element whose value is held only through a weak reference.
 */
using System;

namespace Jaldelor.Dependency.Tree
{
  interface IDependencyElement<THolder, TValue> : IDependencyTreeElement<THolder>
  {
    WeakReference<TValue> Value { get; }
  }
}
