using System;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using System.Reflection;

namespace Jaldelor.Dependency.Tree
{
	internal sealed class MemberDependencyElement<THolder, TMember> : NotifyValueChanged, IDependencyElement<THolder, TMember>
	{
		public MemberDependencyElement(MemberInfo member)
		{
			Contract.Requires<ArgumentNullException>(member != null, "member != null");

			EventAdapter = new EventAdapter<THolder>(member);
			// The field or property is read from the current holder's target on each evaluation.
			var field = member as FieldInfo;
			if (field != null)
				PropertyValue = () => (TMember)field.GetValue(Holder.Target);
			else
				PropertyValue = () => (TMember)((PropertyInfo)member).GetValue(Holder.Target, null);
			IsActiveChanged += (_, __) => OnIsActiveChanged();
		}

		public WeakReference<TMember> Value { get; private set; }
		private readonly IDependencyTreeElement<THolder> EventAdapter;
		private readonly Func<TMember> PropertyValue;

		//IDependencyTreeElement<THolder>
		public void UpdateHolderValue(WeakReference<THolder> holder)
		{
			Holder = holder;
			OnHolderChanged();
		}
		private WeakReference<THolder> Holder { get; set; }
		//!IDependencyTreeElement<THolder>

		private void OnIsActiveChanged()
		{
			if (IsActive)
			{
				EventAdapter.ValueChanged += OnPropertyValueChanged;
				EventAdapter.ValueChanged += RaiseValueChanged;
			}
			else
			{
				EventAdapter.ValueChanged -= OnPropertyValueChanged;
				EventAdapter.ValueChanged -= RaiseValueChanged;
			}
		}

		private void OnHolderChanged()
		{
			EventAdapter.UpdateHolderValue(Holder);
			if (Holder == default(WeakReference<THolder>))
			{
				Value = null;
				return;
			}
			THolder holderTarget;
			if (Holder.TryGetTarget(out holderTarget))
				EvaluatePropertyValue();
			else
				Value = null;
			GC.KeepAlive(holderTarget);
		}

		private void OnPropertyValueChanged(object sender, EventArgs e)
		{
			EvaluatePropertyValue();
		}

		#if !DEBUG
		[DebuggerNonUserCode]
		#endif
		private void EvaluatePropertyValue()
		{
			try
			{
				Value = PropertyValue();
			}
			catch (Exception)
			{
				Value = null;
			}
		}
	}
}
