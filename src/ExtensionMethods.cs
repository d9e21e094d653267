namespace Jaldelor
{
	using Dependency;
	using Dependency.Collections;
	using Dependency.Tree;

	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Diagnostics.Contracts;
	using System.Linq;
	using System.Linq.Expressions;
	using System.Reflection;

	/// <summary>
	/// Defines extension methods.
	/// </summary>
	public static class ExtensionMethods
	{
		/// <summary>
		/// Adds the elements of the specified array to the end of the <see cref="ICollection{T}"/>.
		/// </summary>
		/// <typeparam name="T">The type of elements.</typeparam>
		/// <param name="source">The collection that will contains new elements.</param>
		/// <param name="elements">The array whose elements should be added to the end of the <see cref="ICollection{T}"/>.</param>
		[DebuggerHidden]
		public static void Add<T>(this ICollection<T> source, params T[] elements)
		{
			// The ForAll check only compares each element with the current source contents, so
			// duplicates inside elements itself are not rejected.
			Contract.Requires<ArgumentNullException>(source != null, "source != null");
			Contract.Requires<ArgumentNullException>(elements != null, "elements != null");
			Contract.Requires<ArgumentNullException>(Contract.ForAll(elements, element => !source.Contains(element)), "Contract.ForAll(elements, element => !source.Contains(element))");

			// The cast selects the IEnumerable overload; without it the call would bind back to
			// this params overload and recurse.
			source.Add((IEnumerable<T>)elements);
		}

		/// <summary>
		/// Adds the elements of the specified array to the end of the <see cref="ICollection{T}"/>.
		/// </summary>
		/// <typeparam name="T">The type of elements.</typeparam>
		/// <param name="source">The collection that will contains new elements.</param>
		/// <param name="elements">The array whose elements should be added to the end of the <see cref="ICollection{T}"/>.</param>
		[DebuggerHidden]
		public static void Add<T>(this ICollection<T> source, IEnumerable<T> elements)
		{
			Contract.Requires<ArgumentNullException>(source != null, "source != null");
			Contract.Requires<ArgumentNullException>(elements != null, "elements != null");
			Contract.Requires<ArgumentNullException>(Contract.ForAll(elements, element => !source.Contains(element)), "Contract.ForAll(elements, element => !source.Contains(element))");

			// Elements are added one at a time in enumeration order. If an Add throws, the
			// elements added before it stay in the collection.
			elements.ForEach(source.Add);
		}

		/// <summary>
		/// Removes all the elements that match the conditions defined by the specified array.
		/// </summary>
		/// <typeparam name="T">The type of elements.</typeparam>
		/// <param name="source">The collection from which elements should be removed.</param>
		/// <param name="elements">The array that specifies whose elements to remove.</param>
		/// <returns>true if the elements were successfully removed; otherwise, false.</returns>
		[DebuggerHidden]
		public static bool Remove<T>(this ICollection<T> source, params T[] elements)
		{
			Contract.Requires<ArgumentNullException>(source != null, "source != null");
			Contract.Requires<ArgumentNullException>(elements != null, "elements != null");
			// Every element must already be present. An empty array passes the check and the
			// method returns true.
			Contract.Requires<ArgumentNullException>(Contract.ForAll(elements, source.Contains), "Contract.ForAll(elements, source.Contains)");

			return source.Remove((IEnumerable<T>)elements);
		}

		/// <summary>
		/// Removes all the elements that match the conditions defined by the specified collection (another collection).
		/// </summary>
		/// <typeparam name="T">The type of elements.</typeparam>
		/// <param name="source">The collection from which elements should be removed.</param>
		/// <param name="elements">The collection that specifies whose elements to remove.</param>
		/// <returns>true if the elements were successfully removed; otherwise, false.</returns>
		[DebuggerHidden]
		public static bool Remove<T>(this ICollection<T> source, IEnumerable<T> elements)
		{
			Contract.Requires<ArgumentNullException>(source != null, "source != null");
			Contract.Requires<ArgumentNullException>(elements != null, "elements != null");
			Contract.Requires<ArgumentNullException>(Contract.ForAll(elements, source.Contains), "Contract.ForAll(elements, source.Contains)");

			// All stops at the first Remove that returns false, so the elements after it are left
			// in place. A value listed twice succeeds the first time and fails the second, which
			// also stops the loop.
			return elements.All(source.Remove);
		}

		/// <summary>
		/// Executes the specified action for each element.
		/// </summary>
		/// <typeparam name="T">The type of element.</typeparam>
		/// <param name="source">The collection whose elements should be handled.</param>
		/// <param name="handler">The action to invoke for each element.</param>
		[DebuggerHidden]
		public static void ForEach<T>(this IEnumerable<T> source, Action<T> handler)
		{
			Contract.Requires<ArgumentNullException>(source != null, "source != null");
			Contract.Requires<ArgumentNullException>(handler != null, "handler != null");

			foreach (var element in source)
			{
				handler.Invoke(element);
			}
		}

		/// <summary>
		/// Determines whether two sequences are equal by comparing their elements by using a specified Func.
		/// </summary>
		/// <typeparam name="TSource">The type of elements of the first collection.</typeparam>
		/// <typeparam name="TTarget">The type of elements of the second collection.</typeparam>
		/// <param name="first">The first collection.</param>
		/// <param name="second">The second collection.</param>
		/// <param name="comparer">A Func to use to compare elements.</param>
		/// <returns>true if the two source sequences are of equal length and their corresponding elements compare equal according to comparer; otherwise, false.</returns>
		public static bool SequenceEqual<TSource, TTarget>(this IEnumerable<TSource> first, IEnumerable<TTarget> second, Func<TSource, TTarget, bool> comparer)
		{
			// Both sequences are fully buffered before the length check, so each one is enumerated
			// exactly once, even when the lengths differ. Two empty sequences compare equal.
			var firstArray = first.ToArray();
			var secondArray = second.ToArray();

			if (firstArray.Length != secondArray.Length)
			{
				return false;
			}

			for (var i = 0; i < firstArray.Length; i++)
			{
				// Elements are compared by position only, so comparer receives pairs with the same
				// index.
				if (!comparer(firstArray[i], secondArray[i]))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Indicates whether the specified string is neither null, nor an empty string, nor a string that consists only of white-space characters.
		/// </summary>
		/// <param name="value">The string to test</param>
		/// <returns>false if the value parameter is null, an empty string "", or a string that consists only of white-space characters; otherwise, true.</returns>
		[DebuggerHidden]
		[Pure]
		public static bool HasSense(this string value)
		{
			return !String.IsNullOrEmpty(value) && !String.IsNullOrWhiteSpace(value);
		}

		/// <summary>
		/// Defines additional accessor for <see cref="IObservableEnumerable{TSourceContainer}"/> that filters its elements based on a specified predicate.
		/// </summary>
		/// <typeparam name="TSource">The type of the elements of source.</typeparam>
		/// <param name="source">The <see cref="IObservableEnumerable{T}"/> to filter.</param>
		/// <param name="predicate">A function to test each element for a condition.</param>
		/// <returns>An <see cref="IObservableEnumerable{T}"/> that contains elements from the input sequence that satisfy the condition.</returns>
		[DebuggerHidden]
		public static IObservableEnumerable<TSource> Where<TSource>(this IObservableEnumerable<TSource> source, Expression<Func<TSource, bool>> predicate)
		{
			Contract.Requires<ArgumentNullException>(source != null, "source != null");
			Contract.Requires<ArgumentNullException>(predicate != null, "predicate != null");

			// The predicate is compiled once here. The identity projection means the result holds
			// the same element instances as the source.
			var synchronizer = new CollectionSynchronizer<TSource, TSource>(source, predicate.Compile(), element => element);
			return new ObservableEnumerable<TSource>(synchronizer);
		}

		/// <summary>
		/// Defines additional accessor for <see cref="IObservableEnumerable{TSourceContainer}"/> that projects each element of a sequence to an <see cref="IObservableEnumerable{TResultContainer}"/>
		/// </summary>
		/// <typeparam name="TSource">The type of the elements of source.</typeparam>
		/// <param name="source">An <see cref="IObservableEnumerable{TSourceContainer}"/> to project.</param>
		/// <returns>An <see cref="IObservableEnumerable{TSourceContainer}"/> whose elements are the result of invoking the projection function on each element of source.</returns>
		[DebuggerHidden]
		public static IObservableEnumerable<TSource> Select<TSource>(this IObservableEnumerable<TSource> source)
		{
			Contract.Requires<ArgumentNullException>(source != null, "source != null");

			// A pass-all filter with an identity projection gives a live view that mirrors every
			// element of source.
			var synchronizer = new CollectionSynchronizer<TSource, TSource>(source, element => true, element => element);
			return new ObservableEnumerable<TSource>(synchronizer);
		}

		/// <summary>
		/// Defines additional accessor for <see cref="IObservableEnumerable{TSourceContainer}"/> that projects each element of a sequence to an <see cref="IObservableEnumerable{TResultContainer}"/>
		/// </summary>
		/// <typeparam name="TSource">The type of the elements of source.</typeparam>
		/// <typeparam name="TResult">The type of the value returned by selector.</typeparam>
		/// <param name="source">An <see cref="IObservableEnumerable{TSourceContainer}"/> to project.</param>
		/// <param name="selector">A transform function to apply to each element.</param>
		/// <returns>An <see cref="IObservableEnumerable{TSourceContainer}"/> whose elements are the result of invoking the transform function on each element of source.</returns>
		[DebuggerHidden]
		public static IObservableEnumerable<TResult> Select<TSource, TResult>(this IObservableEnumerable<TSource> source, Expression<Func<TSource, TResult>> selector)
		{
			Contract.Requires<ArgumentNullException>(source != null, "source != null");
			Contract.Requires<ArgumentNullException>(selector != null, "selector != null");

			// The selector is compiled once, and every element passes the filter.
			var synchronizer = new CollectionSynchronizer<TSource, TResult>(source, element => true, selector.Compile());
			return new ObservableEnumerable<TResult>(synchronizer);
		}

		/// <summary>
		/// Defines additional accessor for <see cref="IObservableEnumerable{TSourceContainer}"/> that concatenates two sequences.
		/// </summary>
		/// <typeparam name="TSource">The type of the elements of source.</typeparam>
		/// <param name="first">The first sequence to concatenate.</param>
		/// <param name="second">The sequence to concatenate to the first sequence.</param>
		/// <returns>An <see cref="IObservableEnumerable{TSourceContainer}"/> that contains the concatenated elements of the two input sequences.</returns>
		[DebuggerHidden]
		public static IObservableEnumerable<TSource> Concat<TSource>(this IObservableEnumerable<TSource> first, IObservableEnumerable<TSource> second)
		{
			Contract.Requires<ArgumentNullException>(first != null, "first != null");
			Contract.Requires<ArgumentNullException>(second != null, "second != null");

			// This synchronizer is passed into the second one, so both sources feed the single
			// collection that is wrapped below.
			var synchronizer = new CollectionSynchronizer<TSource, TSource>(first, element => true, element => element);
			synchronizer = new CollectionSynchronizer<TSource, TSource>(second, synchronizer, element => true, element => element);
			return new ObservableEnumerable<TSource>(synchronizer);
		}

		/// <summary>
		/// Raises the handler.
		/// </summary>
		/// <typeparam name="TSender">The type of the sender.</typeparam>
		/// <param name="handler">The handler to raise.</param>
		/// <param name="sender">The source of event.</param>
		[DebuggerHidden]
		public static void Raise<TSender>(this EventHandler handler, TSender sender)
		{
			Contract.Requires<ArgumentNullException>(sender != null, "sender != null");

			// This forwards to the overload that takes arguments. That overload tolerates a null
			// handler, so raising an event with no subscribers does nothing.
			handler.Raise(sender, EventArgs.Empty);
		}

		/// <summary>
		/// Raises the handler.
		/// </summary>
		/// <typeparam name="TSender">The type of the sender.</typeparam>
		/// <param name="handler">The handler to raise.</param>
		/// <param name="sender">The source of event.</param>
		/// <param name="arguments">The parameters with which the event was raised.</param>
		[DebuggerHidden]
		public static void Raise<TSender>(this EventHandler handler, TSender sender, EventArgs arguments)
		{
			Contract.Requires<ArgumentNullException>(sender != null, "sender != null");
			Contract.Requires<ArgumentNullException>(arguments != null, "arguments != null");

			// An extension method can be called on a null delegate, so this check is what makes
			// raising an event with no subscribers a no-op.
			if (handler != null)
			{
				handler.Invoke(sender, arguments);
			}
		}

		/// <summary>
		/// Raises the handler.
		/// </summary>
		/// <typeparam name="TSender">The type of the sender.</typeparam>
		/// <param name="handler">The handler to raise.</param>
		/// <param name="sender">The source of event.</param>
		[DebuggerHidden]
		public static void Raise<TSender>(this EventHandler<EventArgs> handler, TSender sender)
		{
			Contract.Requires<ArgumentNullException>(sender != null, "sender != null");

			handler.Raise(sender, EventArgs.Empty);
		}

		/// <summary>
		/// Raises the handler.
		/// </summary>
		/// <typeparam name="TSender">The type of the sender.</typeparam>
		/// <typeparam name="TEventArgs">The type of additional event parameters.</typeparam>
		/// <param name="handler">The handler to raise.</param>
		/// <param name="sender">The source of event.</param>
		/// <param name="arguments">The parameters with which the event was raised.</param>
		[DebuggerHidden]
		public static void Raise<TSender, TEventArgs>(this EventHandler<TEventArgs> handler, TSender sender, TEventArgs arguments)
			where TEventArgs : EventArgs
		{
			Contract.Requires<ArgumentNullException>(sender != null, "sender != null");
			Contract.Requires<ArgumentNullException>(arguments != null, "arguments != null");

			if (handler != null)
			{
				handler.Invoke(sender, arguments);
			}
		}

		/// <summary>
		/// Raises the handler.
		/// </summary>
		/// <typeparam name="TSender">The type of the sender.</typeparam>
		/// <typeparam name="TValue">The type of new value of <see cref="ValueEventArgs{TValue}"/>.</typeparam>
		/// <param name="handler">The handler to raise.</param>
		/// <param name="sender">The source of event.</param>
		/// <param name="value">The new value.</param>
		[DebuggerHidden]
		public static void Raise<TSender, TValue>(this EventHandler<ValueEventArgs<TValue>> handler, TSender sender, TValue value)
		{
			Contract.Requires<ArgumentNullException>(sender != null, "sender != null");

			// A new ValueEventArgs is created on every raise, even when handler is null.
			handler.Raise(sender, new ValueEventArgs<TValue>(value));
		}

		/// <summary>
		/// Raises the handler.
		/// </summary>
		/// <typeparam name="TSender">The type of the sender.</typeparam>
		/// <param name="handler">The handler to raise.</param>
		/// <param name="sender">The source of event.</param>
		/// <param name="propertyName">The name of changed property.</param>
		[DebuggerHidden]
		public static void Raise<TSender>(this PropertyChangedEventHandler handler, TSender sender, string propertyName)
		{
			Contract.Requires<ArgumentNullException>(sender != null, "sender != null");
			// Blank, empty or null names are rejected before any notification is built.
			Contract.Requires<ArgumentNullException>(propertyName.HasSense(), "propertyName.HasSense()");

			if (handler != null)
			{
				handler.Invoke(sender, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Taking the method through a typed delegate finds the private generic overload without
		/// looking it up by a name string. The object and EventArgs type arguments only serve to
		/// pick that overload; they are discarded by GetGenericMethodDefinition.
		/// </summary>
		private static readonly MethodInfo MakeWeakGenericDefinition = ((Func<EventHandler<EventArgs>, Action<EventHandler<EventArgs>>, EventHandler<EventArgs>>)MakeWeak<object, EventArgs>).Method.GetGenericMethodDefinition();

		/// <summary>
		/// Makes weak event handler.
		/// </summary>
		/// <typeparam name="TEventArgs">The type of additional event parameters.</typeparam>
		/// <param name="handler">Basic event handler.</param>
		/// <param name="unregisterHandler">Handler that unregister the target of event.</param>
		/// <returns>Weak event handler.</returns>
		[DebuggerHidden]
		public static EventHandler<TEventArgs> MakeWeak<TEventArgs>(this EventHandler<TEventArgs> handler, Action<EventHandler<TEventArgs>> unregisterHandler)
			where TEventArgs : EventArgs
		{
			Contract.Requires<ArgumentNullException>(handler != null, "handler != null");
			Contract.Requires<ArgumentNullException>(unregisterHandler != null, "unregisterHandler != null");
			// A static method or a null target gives no instance to hold weakly, and the target's
			// runtime type is needed below.
			Contract.Requires<ArgumentException>(!handler.Method.IsStatic, "Only instance methods are supported.");
			Contract.Requires<ArgumentException>(handler.Target != null, "Only instance methods are supported.");

			// The target type is only known at run time, so the private overload is closed by
			// reflection over the actual type of handler.Target rather than its static type.
			var makeWeak = MakeWeakGenericDefinition.MakeGenericMethod(handler.Target.GetType(), typeof(TEventArgs));
			return (EventHandler<TEventArgs>)makeWeak.Invoke(null, new object[] { handler, unregisterHandler });
		}

		[DebuggerHidden]
		private static EventHandler<TEventArgs> MakeWeak<TTarget, TEventArgs>(this EventHandler<TEventArgs> handler, Action<EventHandler<TEventArgs>> unregisterHandler)
			where TEventArgs : EventArgs
		{
			// Only the Handler delegate is returned. The returned delegate is what must be
			// subscribed, so the unregister action can later remove it.
			return new WeakEventHandler<TTarget, TEventArgs>(handler, unregisterHandler).Handler;
		}

		/// <summary>
		/// Gets the target of the specified reference.
		/// </summary>
		/// <typeparam name="TTarget">The type of target.</typeparam>
		/// <param name="reference">The specified reference.</param>
		/// <param name="target">The target of the specified reference or null if <see cref="WeakReference{T}.IsAlive"/> returns false.</param>
		/// <returns>true if the target of the reference still hasn't been garbage collected; otherwise, false.</returns>
		public static bool TryGetTarget<TTarget>(this WeakReference<TTarget> reference, out TTarget target)
		{
			// Target is read before IsAlive so a live object is held by the local. When IsAlive
			// returns false, target holds whatever Target returned.
			target = reference.Target;
			return reference.IsAlive;
		}
	}
}
