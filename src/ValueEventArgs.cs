namespace Jaldelor
{
	using System;

	/// <summary>
	/// Provides data for events that handle the value of a property changed.
	/// </summary>
	/// <typeparam name="TValue">The type of new value.</typeparam>
	public sealed class ValueEventArgs<TValue> : EventArgs
	{
		/// <summary>
		/// The new value.
		/// </summary>
		public readonly TValue Value;

		/// <summary>
		/// Initializes a new instance of the <see cref="ValueEventArgs{TValue}"/> class.
		/// </summary>
		/// <param name="value">The new value.</param>
		public ValueEventArgs(TValue value)
		{
			this.Value = value;
		}
	}
}
