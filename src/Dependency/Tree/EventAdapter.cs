/*
 * Subscribes to a change notification for one field or property on a weakly held holder and
 * re-raises it as ValueChanged. InitEvent picks the event once per member: a "<Name>Changed" event
 * first, else CollectionChanged, else PropertyChanged filtered by the member's name. It then
 * compiles a delegate of that event's handler type. The handler is attached only while IsActive is
 * true, that is, while this adapter has its own subscribers, and UpdateHolderValue moves it from
 * the old holder to the new one.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.Contracts;
using System.Linq.Expressions;
using System.Reflection;

namespace Jaldelor.Dependency.Tree
{
	internal sealed class EventAdapter<THolder>: NotifyValueChanged, IDependencyTreeElement<THolder>
	{
		private readonly Delegate Handler;
		private readonly Action<THolder, Delegate> AddHandler;
		private readonly Action<THolder, Delegate> RemoveHandler;

		public EventAdapter(MemberInfo member)
		{
			Contract.Requires<ArgumentNullException>(member != null, "member != null");

			Contract.Requires<ArgumentException>(
				member.DeclaringType.IsAssignableFrom(typeof(THolder)),
				"member.DeclaringType.IsAssignableFrom(typeof(THolder))");

			Delegate eventHandler;
			var dynamicEvent = InitEvent(member, RaiseValueChanged, out eventHandler);
			Handler = eventHandler;
			// With no matching event, the add and remove actions do nothing, so the adapter stays
			// usable but never raises.
			if (dynamicEvent == null)
			{
				AddHandler = (holder, handler) => { };
				RemoveHandler = (holder, handler) => { };
			}
			else
			{
				// Passing true includes non-public accessors, so events with private add or remove
				// methods can still be subscribed.
				var addHandler = dynamicEvent.GetAddMethod(true);
				AddHandler = (holder, handler) => addHandler.Invoke(holder, new object[] { Handler });
				var removeHandler = dynamicEvent.GetRemoveMethod(true);
				RemoveHandler = (holder, handler) => removeHandler.Invoke(holder, new object[] { Handler });
			}

			// Attach and detach follow IsActive transitions, so the holder references this
			// adapter's handler only while something listens here.
			IsActiveChanged += delegate { OnIsActiveChanged(); };
		}

		public void UpdateHolderValue(WeakReference<THolder> holder)
		{
			// WeakReference equality compares targets, so a new wrapper around the same object is
			// no change and the subscription is kept.
			if (Holder == holder)
				return;

			// Detaching before the swap removes the handler from the old holder rather than the
			// new one.
			if (IsActive)
				Detach();

			Holder = holder;
			
			if (IsActive)
				Attach();
		}
		private WeakReference<THolder> Holder { get; set; }
		
		private static EventInfo InitEvent
		(
			MemberInfo member,
			EventHandler<EventArgs> handler,
			out Delegate eventHandler
		)
		{
			eventHandler = null;
			var type = member.ReflectedType;
			var e = FindEvent(type, member.Name + "Changed", BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance);

			LambdaExpression lambda = null;
			if (e != null)
			{
				var sender = Expression.Parameter(typeof(object), "sender");
				var args = Expression.Parameter(typeof(EventArgs), "e");
				// The compiled body reaches the given delegate through a property of a constant
				// anonymous object.
				var handlerPointer = Expression.Property(Expression.Constant(new { handler }), "handler");
				lambda = Expression.Lambda<EventHandler<EventArgs>>(Expression.Invoke(handlerPointer, sender, args), sender, args);
			}
			else if (typeof(INotifyCollectionChanged).IsAssignableFrom(type))
			{
				e = FindEvent(typeof(INotifyCollectionChanged), "CollectionChanged");
				var sender = Expression.Parameter(typeof(object), "sender");
				var args = Expression.Parameter(typeof(NotifyCollectionChangedEventArgs), "e");
				var handlerPointer = Expression.Property(Expression.Constant(new { handler }), "handler");
				lambda = Expression.Lambda<NotifyCollectionChangedEventHandler>(Expression.Invoke(handlerPointer, sender, args), sender, args);
			}
			else if (typeof(INotifyPropertyChanged).IsAssignableFrom(type))
			{
				var adapter = new { member, handler };
				e = FindEvent(type, "PropertyChanged");
				// Only notifications naming this member are forwarded; for example, a change of
				// "Count" is ignored by an adapter for "Name".
				PropertyChangedEventHandler notifypropertyChangedHandler = delegate(object source, PropertyChangedEventArgs propertyArgs) { if (propertyArgs.PropertyName == adapter.member.Name) adapter.handler(source, propertyArgs); };
				var sender = Expression.Parameter(typeof(object), "sender");
				var args = Expression.Parameter(typeof(PropertyChangedEventArgs), "e");
				var wrapperPointer = Expression.Constant(new { notifypropertyChangedHandler });
				var invokeNotifyPropertyChanged = Expression.Invoke
					(Expression.Property(wrapperPointer, "notifypropertyChangedHandler"), sender, args);
				lambda = Expression.Lambda<PropertyChangedEventHandler>(invokeNotifyPropertyChanged, sender, args);
			}

			if (e != null)
				eventHandler = Expression.Lambda(e.EventHandlerType, lambda.Body, lambda.Parameters).Compile();
			return e;
		}
		private static EventInfo FindEvent
		(
			Type type,
			string name,
			BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance
		)
		{
			// For an interface type, inherited interfaces are searched recursively when the event
			// isn't declared on the type itself.
			if (!type.IsInterface)
				return type.GetEvent(name, flags);

			var @event = type.GetEvent(name, flags);
			if (@event != null)
				return @event;

			foreach (var interfaceType in type.GetInterfaces())
			{
				@event = FindEvent(interfaceType, name, flags);
				if (@event != null)
					return @event;
			}
			return null;
		}

		private void Attach()
		{
			if (Holder == null)
				return;
			THolder holderTarget;
			// A collected holder is skipped, since there is nothing left to subscribe to.
			if (Holder.TryGetTarget(out holderTarget))
				AddHandler(holderTarget, Handler);
		}
		private void Detach()
		{
			if (Holder == null)
				return;
			THolder holderTarget;
			if (Holder.TryGetTarget(out holderTarget))
				RemoveHandler(holderTarget, Handler);
		}

		private void OnIsActiveChanged()
		{
			if (IsActive)
				Attach();
			else
				Detach();
		}
	}
}
