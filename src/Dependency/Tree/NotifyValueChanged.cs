/*
 * Base class for tree elements that keep a ValueChanged subscriber list and expose IsActive, which
 * is true exactly while that list is non-empty. Subclasses listen to IsActiveChanged to hook or
 * unhook their own sources, and they forward notifications through RaiseValueChanged.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.Contracts;

namespace Jaldelor.Dependency.Tree
{
	internal abstract class NotifyValueChanged : INotifyValueChanged
	{
		public event EventHandler<EventArgs> IsActiveChanged;
		private EventHandler<EventArgs> ValueChangedEventHandler { get; set; }

		public event EventHandler<EventArgs> ValueChanged
		{
			add
			{
				Contract.Requires(value != null, "value != null");

				ValueChangedEventHandler = (EventHandler<EventArgs>)Delegate.Combine(ValueChangedEventHandler, value);
				IsActive = ValueChangedEventHandler != null;
			}
			remove
			{
				if (value == null)
					return;

				ValueChangedEventHandler = (EventHandler<EventArgs>)Delegate.Remove(ValueChangedEventHandler, value);
				IsActive = ValueChangedEventHandler != null;
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _isActive;
		public bool IsActive
		{
			get { return _isActive; }
			set
			{
				// IsActiveChanged fires only on a real transition; for example, adding a second
				// subscriber leaves IsActive true and raises nothing.
				if (value == _isActive)
					return;
				_isActive = value;
				IsActiveChanged.Raise(this);
			}
		}

		[DebuggerHidden]
		protected void RaiseValueChanged(object sender, EventArgs e)
		{
			ValueChangedEventHandler.Raise(sender, e);
		}
	}
}
