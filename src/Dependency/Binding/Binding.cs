/*
 * Binds a target member to a source expression. The target's owner chain is folded to a constant,
 * both expressions are rewritten with that owner, and an assignment is compiled into one action. A
 * dependency tree built from the source raises ValueChanged, which reruns the action while the
 * owner is alive and detaches once the owner has been collected.
 */
namespace Jaldelor.Dependency.Binding
{
	using System;
	using System.Diagnostics;
	using System.Diagnostics.Contracts;
	using System.Linq.Expressions;
	using System.Reflection;

	internal sealed class ExpressionBinding<TMember, TSource>
		where TSource : TMember
	{
		private readonly WeakReference Target;
		private readonly INotifyValueChanged Notificator;
		private readonly Action Update;

		public ExpressionBinding(Expression<Func<TMember>> target, Expression<Func<TSource>> source)
		{
			Contract.Requires<ArgumentNullException>(target != null, "target != null");
			Contract.Requires<ArgumentNullException>(source != null, "source != null");
			Contract.Requires<ArgumentException>(target.Body.NodeType == ExpressionType.MemberAccess, "target.Body.NodeType == ExpressionType.MemberAccess");

			var targetExpression = (MemberExpression)target.Body;
			// Folding must come first, because a captured local reads as a closure field and only
			// becomes a constant FindMemberConstant can reach after this step.
			targetExpression = Expression.MakeMemberAccess(new SimplifyExpressionVisitor().Visit(targetExpression.Expression), targetExpression.Member);
			var targetElement = FindMemberConstant(targetExpression);
			var sourceExpression = new WeakenExpressionVisitor(targetElement).Visit(new SimplifyExpressionVisitor().Visit(source.Body));
			var weakTargetExpression = new WeakenExpressionVisitor(targetElement).Visit(targetExpression);

			this.Target = new WeakReference(targetElement);
			this.Notificator = DependencyFactory.CreateTree(sourceExpression);
			this.Notificator.ValueChanged += this.OnSourceValueChanged;

			var update = Expression.Assign(weakTargetExpression, sourceExpression);
			this.Update = Expression.Lambda<Action>(update).Compile();
			// Runs once here so the target holds the source value before any change is raised.
			this.Update();
		}

		/// <summary>
		/// Walks the member-access chain inward. For a.B.C with a folded to a constant, it steps
		/// from C to B and returns the object a held. Any other root, such as a method call,
		/// throws.
		/// </summary>
		private static object FindMemberConstant(MemberExpression memberExpression)
		{
			while (memberExpression.Expression.NodeType == ExpressionType.MemberAccess)
			{
				memberExpression = (MemberExpression)memberExpression.Expression;
			}

			if (memberExpression.Expression.NodeType != ExpressionType.Constant)
			{
				throw new InvalidOperationException("Binding target owner should be constant or read-only field.");
			}

			return ((ConstantExpression)memberExpression.Expression).Value;
		}

		[DebuggerNonUserCode]
		private void OnSourceValueChanged(object sender, EventArgs e)
		{
			// Copying Target into a local before the IsAlive check, and keeping it alive to the
			// end, stops the owner from being collected between the check and Update.
			var target = this.Target.Target;

			if (this.Target.IsAlive)
			{
				this.Update();
			}
			else
			{
				// Once the owner is gone, detaching stops further updates through this binding.
				this.Notificator.ValueChanged -= this.OnSourceValueChanged;
			}

			GC.KeepAlive(target);
		}
	}

	/// <summary>
	/// This folds non-property member reads on constants, such as closure fields, into constants.
	/// Property accesses and static fields stay as member accesses, so they are evaluated on each update.
	/// </summary>
	internal sealed class SimplifyExpressionVisitor : ExpressionVisitor
	{
		protected override Expression VisitMember(MemberExpression node)
		{
			// Checks the visited owner, but compiles the original node, so a field chain like
			// closure.a.b is read in full at bind time.
			if (node.Member.MemberType != MemberTypes.Property && node.Expression != null && this.Visit(node.Expression).NodeType == ExpressionType.Constant)
			{
				return this.Visit(Expression.Constant(Expression.Lambda<Func<object>>(Expression.Convert(node, typeof(object))).Compile().Invoke()));
			}

			return base.VisitMember(node);
		}
	}
}
