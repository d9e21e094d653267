/*
 * Typed wrapper over System.WeakReference with value equality. Two wrappers are equal when both
 * targets are gone, or when both are alive and object.Equals agrees. Implicit conversions wrap a
 * target, and unwrap to the target or to default once it is collected.
 */
using System;
using System.Diagnostics.Contracts;

namespace Jaldelor
{
	public sealed class WeakReference<TTarget>
	{
		public WeakReference(TTarget target, bool trackResurrection = false)
		{
			Reference = new WeakReference(target, trackResurrection);
		}

		private readonly WeakReference Reference;

		public bool IsAlive
		{
			[Pure]
			get { return Reference.IsAlive; }
		}

		public bool TrackResurrection
		{
			[Pure]
			get { return Reference.TrackResurrection; }
		}

		public TTarget Target
		{
			get
			{
				if (!IsAlive)
					return default(TTarget);
				return (TTarget)Reference.Target;
			}
			set { Reference.Target = value; }
		}

		public static implicit operator WeakReference<TTarget>(TTarget target)
		{
			return new WeakReference<TTarget>(target);
		}

		public static implicit operator TTarget(WeakReference<TTarget> reference)
		{
			Contract.Requires<InvalidOperationException>(reference != null);

			return reference.Target;
		}

		public static bool operator ==(WeakReference<TTarget> lhs, WeakReference<TTarget> rhs)
		{
			return Equals(lhs, rhs);
		}

		public static bool operator !=(WeakReference<TTarget> lhs, WeakReference<TTarget> rhs)
		{
			return !(lhs == rhs);
		}

		public static bool Equals(WeakReference<TTarget> lhs, WeakReference<TTarget> rhs)
		{
			if (ReferenceEquals(lhs, rhs))
				return true;
			if ((object)lhs == null || (object)rhs == null)
				return false;

			// Targets are read before the IsAlive checks so they stay reachable while being
			// compared. For example, two references to collected objects compare equal, while one
			// live and one dead reference do not.
			var lhsTarget = lhs.Target;
			var rhsTarget = rhs.Target;
			if (!lhs.IsAlive && !rhs.IsAlive)
				return true;
			if (!lhs.IsAlive || !rhs.IsAlive)
				return false;

			return object.Equals(lhsTarget, rhsTarget);
		}

		public override bool Equals(object obj)
		{
			if (obj == null || obj.GetType() != GetType())
				return false;
			return Equals(this, (WeakReference<TTarget>)obj);
		}

		public bool Equals(WeakReference<TTarget> other)
		{
			return Equals(this, other);
		}

		public override int GetHashCode()
		{
			// The hash follows the target, so a reference's hash becomes 0 once its target is
			// collected or if the target was null.
			var target = Target;
			if (target == null)
				return 0;
			return target.GetHashCode();
		}
	}
}
