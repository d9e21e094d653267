/*
 * Tests dependency trees built from expressions, and Bind, which copies a source expression into a
 * target member. A tree raises ValueChanged when an object along the expression notifies a change,
 * and it moves its handler from a replaced middle link to the new one. Bind recopies on each
 * change, defaults when the source path breaks unless told not to, and drops its source handler
 * once the target has been collected.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Jaldelor.Dependency;
using Jaldelor.Dependency.Collections;
using Xunit;

namespace Jaldelor.Tests
{
	public class DependencyTests
	{
		public class Person : INotifyPropertyChanged
		{
			private string name;
			private Person friend;
			/// <summary>
			/// Each setter stores the value before raising, so a tree that rereads the path sees
			/// the new value. IsHeard shows whether any handler is still attached.
			/// </summary>
			public string Name { get { return name; } set { name = value; PropertyChanged.Raise(this, "Name"); } }
			public Person Friend { get { return friend; } set { friend = value; PropertyChanged.Raise(this, "Friend"); } }
			public bool IsHeard { get { return PropertyChanged != null; } }
			public event PropertyChangedEventHandler PropertyChanged;
		}

		public class Counter
		{
			private int value;
			/// <summary>
			/// Counter has no INotifyPropertyChanged; its only notice is an event named after the
			/// Value member.
			/// </summary>
			public int Value { get { return value; } set { this.value = value; ValueChanged.Raise(this); } }
			public event EventHandler ValueChanged;
		}

		public class Plain
		{
			/// <summary>
			/// A bare field with no notice, so changes to it are never heard.
			/// </summary>
			public int Value;
		}

		public class Label
		{
			public string Text { get; set; }
			public int Number { get; set; }
		}

		/// <summary>
		/// A static field read inside the bound expression; it joins the names as "a-b".
		/// </summary>
		private static string Separator = "-";

		private static INotifyValueChanged Tree<T>(Expression<Func<T>> expression)
		{
			return DependencyFactory.CreateTree(expression);
		}

		[Fact]
		public void TreeFollowsAReplacedMiddleLinkAndNoLongerHearsTheOldOne()
		{
			var old = new Person { Name = "old" };
			var person = new Person { Friend = old };
			var raised = 0;
			// Traced: old.Name = "a" gives 1, replacing Friend gives 2, old.Name = "b" is no
			// longer heard, and other.Name = "c" gives 3.
			Tree(() => person.Friend.Name).ValueChanged += (s, e) => raised++;

			old.Name = "a";
			var other = new Person();
			person.Friend = other;
			old.Name = "b";
			other.Name = "c";

			Assert.Equal(3, raised);
			Assert.False(old.IsHeard);
		}

		[Fact]
		public void TreeHearsAMemberChangedEventAndNotAHolderWithoutEvents()
		{
			var counter = new Counter();
			var plain = new Plain();
			var raised = 0;
			Tree(() => counter.Value + plain.Value).ValueChanged += (s, e) => raised++;

			counter.Value = 1;
			plain.Value = 2;

			// Only the counter's change counts; the plain field's change raises nothing.
			Assert.Equal(1, raised);
		}

		[Fact]
		public void TreeAndBindTrackTheCountOfTheLibrarysCollection()
		{
			var items = new ObservableCollection<int>(1, 2);
			var label = new Label();
			var raised = 0;
			// Count goes 2 to 3 on Add, 3 to 2 on Remove and 2 to 0 on Clear, which makes three
			// raises.
			Tree(() => items.Count).ValueChanged += (s, e) => raised++;

			DependencyFactory.Bind(() => label.Number, () => items.Count);
			Assert.Equal(2, label.Number);
			items.Add(7);
			Assert.Equal(3, label.Number);
			items.Remove(1);
			items.Clear();

			Assert.Equal(0, label.Number);
			Assert.Equal(3, raised);
		}

		[Fact]
		public void BindCopiesTheSourceAtOnceAndAfterEachChange()
		{
			var first = new Person { Name = "a" };
			var second = new Person { Name = "b" };
			var label = new Label();

			DependencyFactory.Bind(() => label.Text, () => first.Name + Separator + second.Name);
			Assert.Equal("a-b", label.Text);
			second.Name = "c";

			Assert.Equal("a-c", label.Text);
		}

		[Fact]
		public void BindDefaultsOnAThrowOnlyWhenDefaultingAndRefusesATargetThatIsNoMember()
		{
			var person = new Person { Friend = new Person { Name = "x" } };
			var label = new Label();

			DependencyFactory.Bind(() => label.Text, () => person.Friend.Name);
			Assert.Equal("x", label.Text);
			person.Friend = null;

			// Once the Friend link is null, the bound default leaves Text null instead of
			// throwing.
			Assert.Null(label.Text);
			// Passing false makes the same broken path throw when the binding is created.
			Assert.Throws<NullReferenceException>(() => DependencyFactory.Bind(() => label.Text, () => person.Friend.Name, false));
			// The target must be a member access; a concatenation is refused.
			Assert.Throws<ArgumentException>(() => DependencyFactory.Bind(() => label.Text + "", () => "y"));
		}

		[Fact]
		public void BindLetsGoOfTheSourceOnceTheTargetIsCollected()
		{
			var person = new Person { Name = "a" };
			BindCollectableLabel(person);
			GC.Collect();
			GC.WaitForPendingFinalizers();

			// The source is still heard after collection; its handler is only removed at the next
			// change, when the dead target is found.
			Assert.True(person.IsHeard);
			person.Name = "b";

			Assert.False(person.IsHeard);
		}

		/// <summary>
		/// Keeps the label local to its own frame, so nothing in the test keeps it reachable.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void BindCollectableLabel(Person person)
		{
			var label = new Label();
			DependencyFactory.Bind(() => label.Text, () => person.Name);
		}
	}
}
