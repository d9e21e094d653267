/*
 * Event data carrying one property name, which must pass a HasSense contract check at construction
 * and is read-only afterwards.
 */
using System;
using System.Diagnostics.Contracts;

namespace Jaldelor
{
	public sealed class PropertyChangingEventArgs : EventArgs
	{
		public PropertyChangingEventArgs(string propertyName)
		{			
			Contract.Requires<ArgumentNullException>(propertyName.HasSense());

			_propertyName = propertyName;
		}

		private readonly string _propertyName;
		public string PropertyName
		{
			get { return _propertyName; }
		}
	}
}
