/*
 * Declares a ValueChanged event whose plain EventArgs carry no value.
 */
using System;


namespace Jaldelor
{
  public interface INotifyValueChanged
  {
    event EventHandler<EventArgs> ValueChanged;
  }
}
