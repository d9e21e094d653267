/*
 * Walks an expression tree and reports each constant and each trackable field or property access
 * to a DependencyTreeBuilder. Any member access that can't be tracked resets the builder's current
 * branch instead.
 */
using System.Linq.Expressions;
using System.Reflection;

namespace Jaldelor.Dependency.Tree
{
	internal sealed class DependencyExpressionVisitor : ExpressionVisitor
	{
		private readonly DependencyTreeBuilder Builder;

		public DependencyExpressionVisitor(DependencyTreeBuilder builder)
		{
			Builder = builder;
		}

		protected override Expression VisitConstant(ConstantExpression node)
		{
			Builder.RegisterConstant(node.Value);
			return base.VisitConstant(node);
		}

		protected override Expression VisitMember(MemberExpression node)
		{
			if (CanTrackMember(node))
				Builder.RegisterMember(node.Member);
			else
				Builder.ResetBranch();
			return base.VisitMember(node);
		}
		
		private static bool CanTrackMember(MemberExpression node)
		{
			if (node.Member.MemberType != MemberTypes.Property && node.Member.MemberType != MemberTypes.Field)
				return false;
			if (node.Expression == null)
				return false;

			var expressionType = node.Expression.NodeType;

			// A Convert is looked through only when its result type is assignable to the member's
			// declaring type. For example, ((Base)derived).Prop is tracked, while a conversion to
			// an unrelated type is rejected.
			if (expressionType == ExpressionType.Convert)
			{
				if (node.Member.DeclaringType.IsAssignableFrom(node.Expression.Type))
					expressionType = ((UnaryExpression)node.Expression).Operand.NodeType;
				else
					return false;
			}
			// Only a constant or another member access may be the instance of a trackable chain;
			// method-call results and parameters end it.
			switch (expressionType)
			{
				case ExpressionType.Constant:
				case ExpressionType.MemberAccess:
					return true;
				default:
					return false;
			}
		}
	}
}
