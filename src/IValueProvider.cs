/*
 * Covariant read-only value source that raises ValueChanged when its value changes.
 */
namespace Jaldelor
{
  interface IValueProvider<out TValue> : INotifyValueChanged
  {
    TValue Value { get; }
  }
}
