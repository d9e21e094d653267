/*
 * Handler shape for PropertyChanging: a sender plus PropertyChangingEventArgs.
 */
using System;

namespace Jaldelor
{
  public delegate void PropertyChangingEventHandler(Object sender, PropertyChangingEventArgs e);
}
