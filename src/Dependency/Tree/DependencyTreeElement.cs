/*
 * Forms one node of a dependency tree whose element's value becomes the holder of each child.
 * Holder updates go down from the element to the children. While the node is active, ValueChanged
 * from the element or any child is re-raised by this node.
 */
namespace Jaldelor.Dependency.Tree
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Diagnostics.Contracts;

	internal sealed class DependencyTreeElement<THolder, TValue> : NotifyValueChanged, IDependencyTreeElement<THolder>
	{
		private readonly IDependencyElement<THolder, TValue> Element;
		private readonly IEnumerable<IDependencyTreeElement<TValue>> Children;

		public DependencyTreeElement(IDependencyElement<THolder, TValue> element, params IDependencyTreeElement<TValue>[] children)
		{
			Contract.Requires<ArgumentNullException>(element != null, "element != null");
			Contract.Requires<ArgumentNullException>(children != null, "children != null");
			Contract.Requires<ArgumentException>(children.Length != 0, "children.Length != 0");

			this.Element = element;
			this.Children = children;

			this.IsActiveChanged += (_, __) => this.OnIsActiveChanged();
		}

		public void UpdateHolderValue(WeakReference<THolder> holder)
		{
			this.Element.UpdateHolderValue(holder);
			// The element takes its new holder first, because each child is then fed the element's
			// resulting Value.
			this.Children.ForEach(child => child.UpdateHolderValue(this.Element.Value));
		}

		private void OnIsActiveChanged()
		{
			if (this.IsActive)
			{
				// Added before RaiseValueChanged: a multicast delegate runs in subscription order,
				// so children get the new holder before listeners hear of the change.
				this.Element.ValueChanged += this.OnElementValueChanged;
				this.Element.ValueChanged += this.RaiseValueChanged;

				this.Children.ForEach(child => child.ValueChanged += this.RaiseValueChanged);
			}
			else
			{
				this.Element.ValueChanged -= this.OnElementValueChanged;
				this.Element.ValueChanged -= this.RaiseValueChanged;

				this.Children.ForEach(child => child.ValueChanged -= this.RaiseValueChanged);
			}
		}

		[DebuggerHidden]
		private void OnElementValueChanged(object sender, EventArgs e)
		{
			this.Children.ForEach(child => child.UpdateHolderValue(this.Element.Value));
		}
	}
}
