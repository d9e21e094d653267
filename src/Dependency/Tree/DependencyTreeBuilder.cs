/*
 * Collects member chains, reported one member at a time, and the constant each chain starts from,
 * then turns them into a tree of change-notifying elements. Members go onto the current branch
 * stack, and registering a constant files that stack under the constant and starts a fresh one.
 * Build groups each root's branches by their top member, pops it and recurses on the rest, so
 * chains sharing a prefix share one element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Diagnostics.Contracts;

namespace Jaldelor.Dependency.Tree
{
    internal sealed class DependencyTreeBuilder
    {
        #region Constructor

        public DependencyTreeBuilder()
        {
            // Roots are keyed by the constant object with default equality, so equal constants
            // share one list of branches.
            TreeRoots = new Dictionary<object, ICollection<Stack<MemberInfo>>>();
            ResetBranch();
        }

        #endregion Constructor

        #region Properties

        private readonly IDictionary<object, ICollection<Stack<MemberInfo>>> TreeRoots;

        private Stack<MemberInfo> Branch { get; set; }

        #endregion Properties

        #region Methods

        public DependencyTree Build()
        {
            // The delegate only supplies the MethodInfo of the generic builder; it is reclosed
            // over each root's runtime type, not its static type.
            Func<object, MemberInfo, IEnumerable<Stack<MemberInfo>>, IDependencyTreeElement<object>> constantBuilder = BuildConstantBranch;
            var elements = from root in TreeRoots.Keys
                           from branch in Merge(TreeRoots[root])
                           select Invoke<INotifyValueChanged>(MakeGenericMethod(constantBuilder.Method, root.GetType()), null, root, branch.Key, branch);

            return new DependencyTree(elements.ToArray());
        }

        /// <summary>
        /// A MethodInfo taken from a closed delegate is an instantiation, so it is first turned
        /// back into its definition before being closed over the new types.
        /// </summary>
        private static MethodInfo MakeGenericMethod(MethodInfo method, params Type[] typeArguments)
        {
            if (!method.IsGenericMethodDefinition)
            {
                method = method.GetGenericMethodDefinition();
            }

            return method.MakeGenericMethod(typeArguments);
        }

        private static TResult Invoke<TResult>(MethodInfo method, object target, params object[] parameters)
        {
            return (TResult)method.Invoke(target, parameters);
        }

        public void RegisterConstant(object value)
        {
            // A null constant is tolerated only when no members are pending; such a constant, or
            // any constant not reached through a member, is ignored.
            Contract.Requires<ArgumentNullException>(Branch.Count == 0 || value != null);

            if (Branch.Count == 0)
            {
                return;
            }

            ICollection<Stack<MemberInfo>> branches;

            if (!TreeRoots.TryGetValue(value, out branches))
            {
                branches = new List<Stack<MemberInfo>>();
                TreeRoots.Add(value, branches);
            }

            // The stored stack is replaced rather than cleared, so later members cannot alter a
            // branch already filed.
            branches.Add(Branch);
            ResetBranch();
        }

        public void RegisterMember(MemberInfo member)
        {
            Contract.Requires<ArgumentNullException>(member != null);
            Contract.Requires<ArgumentOutOfRangeException>(member.MemberType == MemberTypes.Property || member.MemberType == MemberTypes.Field);

            // The last member pushed ends up on top, and Build treats it as the member read
            // directly from the constant.
            Branch.Push(member);
        }

        public void ResetBranch()
        {
            Branch = new Stack<MemberInfo>();
        }

        /// <summary>
        /// Each branch is keyed by its top member, and the element selector pops that member,
        /// mutating the stored stack; for [A,B] and [A,C] with A on top this yields one group A
        /// holding [B] and [C]. Empty stacks are dropped, which ends the recursion.
        /// </summary>
        private static IEnumerable<IGrouping<MemberInfo, Stack<MemberInfo>>> Merge(IEnumerable<Stack<MemberInfo>> source)
        {
            return source
                .Where(branch => branch.Count > 0)
                .GroupBy(branch => branch.Peek(), Pop<MemberInfo>, new MemberEqualityComparer());
        }

        private static Stack<T> Pop<T>(Stack<T> source)
        {
            source.Pop();
            return source;
        }

        private static IDependencyTreeElement<TValue> BuildConstantBranch<TValue>(TValue holder, MemberInfo member, IEnumerable<Stack<MemberInfo>> branches)
        {
            var treeElement = BuildElementTree<TValue>(member, branches);
            treeElement.UpdateHolderValue(holder);
            return treeElement;
        }

        private static IDependencyTreeElement<THolder> BuildElementTree<THolder>(MemberInfo member, IEnumerable<Stack<MemberInfo>> branches)
        {
            Func<MemberInfo, IEnumerable<Stack<MemberInfo>>, IDependencyTreeElement<THolder>> elementBuilder = BuildElementTree<THolder, object>;
            Type valueType;

            switch (member.MemberType)
            {
                case MemberTypes.Field:
                    valueType = ((FieldInfo)member).FieldType;
                    break;
                case MemberTypes.Property:
                    valueType = ((PropertyInfo)member).PropertyType;
                    break;
                default:
                    throw new InvalidOperationException();
            }

            // The holder type is passed through, and the member's declared type becomes the
            // element's value type.
            return Invoke<IDependencyTreeElement<THolder>>(MakeGenericMethod(elementBuilder.Method, typeof(THolder), valueType), null, member, branches);
        }

        private static IDependencyTreeElement<THolder> BuildElementTree<THolder, TValue>(MemberInfo member, IEnumerable<Stack<MemberInfo>> branches)
        {
            var memberElement = new MemberDependencyElement<THolder, TValue>(member);
            var childElements = 
                (from subBranch in Merge(branches)
                 select BuildElementTree<TValue>(subBranch.Key, subBranch)).ToArray();
            // Continuing the A example, B and C each keep an empty stack, so they have no children
            // and stay plain member elements, while A wraps its member element together with both.
            return childElements.Length == 0 ? (IDependencyTreeElement<THolder>)memberElement : new DependencyTreeElement<THolder, TValue>(memberElement, childElements);
        }

        #endregion Methods

        #region MemberEqualityComparer

        private class MemberEqualityComparer : IEqualityComparer<MemberInfo>
        {
            public bool Equals(MemberInfo x, MemberInfo y)
            {
                // Only name and declaring type are compared, so distinct MemberInfo objects for
                // the same declared member fall into one group.
                return x.Name == y.Name && x.DeclaringType == y.DeclaringType;
            }

            public int GetHashCode(MemberInfo obj)
            {
                // The hash comes from the name alone, so members that Equals matches share it.
                return obj.Name.GetHashCode();
            }
        }

        #endregion MemberEqualityComparer
    }
}
