/*
 * Tests the Raise extensions for plain, generic, value-carrying and property-changed handlers, and
 * checks that a property-changing notice carries its name. Each test logs what the handlers
 * receive. A null handler must be skipped quietly, while a blank property name must be refused
 * with ArgumentNullException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xunit;

namespace Jaldelor.Tests
{
	public class RaiseTests
	{
		public class Changing : INotifyPropertyChanging
		{
			public event PropertyChangingEventHandler PropertyChanging;
			/// <summary>
			/// Change invokes the event without a null check, so the test subscribes before calling
			/// it.
			/// </summary>
			public void Change(string propertyName) { PropertyChanging(this, new PropertyChangingEventArgs(propertyName)); }
		}

		[Fact]
		public void RaiseCallsAHandlerSkipsANullOneAndRefusesABlankPropertyName()
		{
			var log = new List<object>();
			EventHandler plain = (s, e) => log.Add(e);
			EventHandler<EventArgs> generic = (s, e) => log.Add(e);
			EventHandler<ValueEventArgs<int>> valued = (s, e) => log.Add(e.Value);
			PropertyChangedEventHandler property = (s, e) => log.Add(e.PropertyName);

			plain.Raise(this);
			generic.Raise(this);
			valued.Raise(this, 5);
			property.Raise(this, "Name");
			((EventHandler)null).Raise(this);
			((EventHandler<ValueEventArgs<int>>)null).Raise(this, 6);
			((PropertyChangedEventHandler)null).Raise(this, "Name");

			// Both parameterless raises pass EventArgs.Empty. The three null handlers add nothing,
			// leaving exactly four entries.
			Assert.Equal(new object[] { EventArgs.Empty, EventArgs.Empty, 5, "Name" }, log);
			// A name made only of whitespace counts as blank and throws.
			Assert.Throws<ArgumentNullException>(() => property.Raise(this, " "));
		}

		[Fact]
		public void PropertyChangingNoticeCarriesTheNameAndRefusesABlankOne()
		{
			var source = new Changing();
			string heard = null;
			source.PropertyChanging += (s, e) => heard = e.PropertyName;

			source.Change("Name");

			Assert.Equal("Name", heard);
			// An empty name is refused with ArgumentNullException as well.
			Assert.Throws<ArgumentNullException>(() => source.Change(""));
		}
	}
}
