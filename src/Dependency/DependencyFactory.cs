using System;
using System.Diagnostics.Contracts;
using System.Linq.Expressions;
using Jaldelor.Dependency.Binding;
using Jaldelor.Dependency.Tree;

namespace Jaldelor.Dependency
{
    /// <summary>
    /// Provides static methods for easily creating dependencies to some values.
    /// </summary>
    public static class DependencyFactory
    {
        #region Methods

        /// <summary>
        /// Creates an <see cref="INotifyValueChanged"/> that lets us get notified of value changes dependent on the expression.
        /// </summary>
        /// <param name="expression">Any Linq <see cref="Expression"/> that uses constants, types and instances.</param>
        /// <returns>A value that can be used to know when the changed value happened.</returns>
        /// <exception cref="ArgumentNullException">If <paramref name="expression"/> is null.</exception>
        public static INotifyValueChanged CreateTree(Expression expression)
        {
            Contract.Requires<ArgumentNullException>(expression != null);

            var builder = new DependencyTreeBuilder();
            var visitor = new DependencyExpressionVisitor(builder);

            // Visiting fills the builder with member chains before the tree is built.
            visitor.Visit(expression);

            return builder.Build();
        }

        /// <summary>
        /// Binds the value of a target Linq <see cref="Expression"/> to a source Linq <see cref="Expression"/>.
        /// The source must correspond to the target; meaning the static return type to the source must be assignable
        /// to the target type.
        /// </summary>
        /// <param name="target">A member.</param>
        /// <param name="source">Any value that can be assigned to <paramref name="target"/>.</param>
        /// <param name="defaulting">
        /// Wether to catch handled exceptions and cause the target to revert to it's default value.
        /// </param>
        /// <exception cref="ArgumentNullException">If <paramref name="target"/> or <paramref name="source"/> are null.</exception>
        /// <exception cref="ArgumentException">If <paramref name="target"/> body type is not <see cref="ExpressionType.MemberAccess"/>.</exception>
        /// <example>
        /// Bind(() => X, () => A.B) means that we bind the getter value of <c>X</c> to the getter value of <c>A.B</c>.
        /// </example>
        public static void Bind<TMember, TSource>(Expression<Func<TMember>> target, Expression<Func<TSource>> source, bool defaulting = true) where TSource : TMember
        {
            Contract.Requires<ArgumentNullException>(target != null);
            Contract.Requires<ArgumentNullException>(source != null);
            // The target must be a plain member read so that the binding has something to assign
            // to.
            Contract.Requires<ArgumentException>(target.Body.NodeType == ExpressionType.MemberAccess);

            // With defaulting on, the source is wrapped so that a throw while reading gives the
            // type's default instead.
            new ExpressionBinding<TMember, TSource>(target, defaulting ? CreateDefaultExpression(source) : source);
        }

        private static Expression<Func<TMember>> CreateDefaultExpression<TMember>(Expression<Func<TMember>> source)
        {
            // The default is taken from the source body type, so the try and catch branches share
            // one type as the expression API requires.
            var defaultExpression = Expression.Default(source.Body.Type);
            var catchBlock = Expression.Catch(typeof(Exception), defaultExpression);
            return Expression.Lambda<Func<TMember>>(Expression.TryCatch(source.Body, catchBlock));
        }

        #endregion Methods
    }
}
