/*
 * Merges several value-change sources into one notifier: while active it subscribes its
 * RaiseValueChanged to every branch's ValueChanged, and removes that subscription when it turns
 * inactive.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;

namespace Jaldelor.Dependency.Tree
{
    internal sealed class DependencyTree : NotifyValueChanged
    {
        public DependencyTree(params INotifyValueChanged[] branches)
        {
            Contract.Requires<ArgumentNullException>(branches != null);

            Branches = branches;
            // Subscribing only on activation means an inactive tree leaves no handler on its
            // branches.
            IsActiveChanged += (_, __) => OnIsActiveChanged();
        }

        private readonly IEnumerable<INotifyValueChanged> Branches;

        private void OnIsActiveChanged()
        {
            if (IsActive)
            {
                Branches.ForEach(branch => branch.ValueChanged += RaiseValueChanged);
            }
            else
            {
                Branches.ForEach(branch => branch.ValueChanged -= RaiseValueChanged);
            }
        }
    }
}
