/*
 * Rewrites a LINQ expression tree so each constant equal to the given target becomes a read of
 * "Target" on a new weak reference to that value; other constants are kept.
 */
using System;
using System.Diagnostics.Contracts;
using System.Linq.Expressions;

namespace Jaldelor.Dependency.Binding
{
    internal sealed class WeakenExpressionVisitor : ExpressionVisitor
    {
        public WeakenExpressionVisitor(object target)
        {
            Contract.Requires<ArgumentNullException>(target != null);

            Target = target;
        }

        private readonly object Target;

        protected override Expression VisitConstant(ConstantExpression node)
        {
            // Matching uses Equals, so an equal but distinct instance is also wrapped; a null
            // constant never matches, because the target is non-null.
            if (object.Equals(Target, node.Value))
            {
                var instance = Activator.CreateInstance(typeof(WeakReference<>).MakeGenericType(node.Type), node.Value, false);
                return Expression.Property(Expression.Constant(instance), "Target");
            }
            else
            {
                return base.VisitConstant(node);    
            }
        }
    }
}
