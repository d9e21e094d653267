/*
 * Wraps an instance event handler so that subscribing Handler keeps only a weak reference to the
 * handler's target. Once that target is collected, the next raise passes Handler to the unregister
 * callback instead of calling the method.
 */
using System;
using System.Diagnostics.Contracts;

namespace Jaldelor
{
	internal sealed class WeakEventHandler<TTarget, TEventArgs> where TEventArgs : EventArgs
	{
		public WeakEventHandler(EventHandler<TEventArgs> handler, Action<EventHandler<TEventArgs>> unregisterHandler)
		{
			Contract.Requires<ArgumentNullException>(handler != null, "handler != null");
			Contract.Requires<ArgumentNullException>(unregisterHandler != null, "unregisterHandler != null");
			Target = new WeakReference<TTarget>((TTarget)handler.Target);
			// A null target with an instance method gives an open delegate whose first parameter
			// is the target, so this wrapper holds no strong reference to it.
			TargetHandler = (TargetEventHandler)Delegate.CreateDelegate(typeof(TargetEventHandler), null, handler.Method);
			UnregisterHandler = unregisterHandler;
			Handler = Invoke;
		}

		private readonly WeakReference<TTarget> Target;
		private readonly TargetEventHandler TargetHandler;
		private readonly Action<EventHandler<TEventArgs>> UnregisterHandler;
		public readonly EventHandler<TEventArgs> Handler;

		private void Invoke(object sender, TEventArgs e)
		{
			TTarget target;
			if (Target.TryGetTarget(out target))
				TargetHandler(target, sender, e);
			else
				UnregisterHandler(Handler);
		}

		private delegate void TargetEventHandler(TTarget target, object sender, TEventArgs e);
	}
}
