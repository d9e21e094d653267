/*
 * Tests MakeWeak and the library's WeakReference<T>. MakeWeak wraps an instance handler so that
 * the source does not keep its listener alive, and it calls an unregister callback once the
 * listener is gone. WeakReference<T> converts implicitly to and from its target and compares by
 * live targets. Helpers that are never inlined create the short-lived objects, so that GC.Collect
 * can reclaim them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Xunit;

namespace Jaldelor.Tests
{
	public class WeakTests
	{
		public class Source
		{
			public event EventHandler<EventArgs> Raised;
			public bool IsHeard { get { return Raised != null; } }
			public void Raise() { Raised.Raise(this); }
		}

		public class Listener
		{
			public List<object> Log;
			public void OnRaised(object sender, EventArgs e) { Log.Add(sender); }
		}

		private static void OnStaticRaised(object sender, EventArgs e)
		{
		}

		[Fact]
		public void WeakHandlerUnregistersOnceTheListenerIsCollectedAndRefusesAStaticMethod()
		{
			var source = new Source();
			var log = new List<object>();
			SubscribeCollectableListener(source, log);
			source.Raise();
			GC.Collect();
			GC.WaitForPendingFinalizers();

			// The listener is dead by now, so this raise runs the unregister callback instead of
			// logging. The log stays at the single entry from the first raise, and the source is
			// left with no handler.
			source.Raise();

			Assert.Single(log);
			Assert.False(source.IsHeard);
			// A static method has no target to hold weakly, so MakeWeak refuses it.
			Assert.Throws<ArgumentException>(() => new EventHandler<EventArgs>(OnStaticRaised).MakeWeak(h => { }));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void SubscribeCollectableListener(Source source, List<object> log)
		{
			var listener = new Listener { Log = log };
			// The callback receives the wrapper h, so it removes exactly the handler that was
			// added.
			source.Raised += new EventHandler<EventArgs>(listener.OnRaised).MakeWeak(h => source.Raised -= h);
		}

		[Fact]
		public void WeakReferenceGivesItsLiveTargetAndComparesByLiveTargets()
		{
			// Built at run time so the string is a fresh instance, not a literal.
			var text = new string('a', 3);
			WeakReference<string> reference = text;
			string target = reference;
			var dead = CollectableReference();
			var otherDead = CollectableReference();
			GC.Collect();

			Assert.Same(text, target);
			Assert.True(reference.IsAlive);
			Assert.True(reference.TryGetTarget(out target));
			// Two distinct instances holding "aaa" compare equal, because the references compare
			// their targets.
			Assert.Equal(new WeakReference<string>(new string('a', 3)), reference);
			Assert.False(dead.IsAlive);
			Assert.Null(dead.Target);
			Assert.False(dead.TryGetTarget(out target));
			// Two dead references compare equal to each other, and a dead one differs from a live
			// one.
			Assert.True(dead == otherDead);
			Assert.True(dead != reference);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static WeakReference<string> CollectableReference()
		{
			// A fresh string that nothing else holds, so the reference's target can be collected.
			return new WeakReference<string>(new string('b', 3));
		}
	}
}
