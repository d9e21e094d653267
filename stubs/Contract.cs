// Stand-in for the Code Contracts members that src/ calls. The real Contract.Requires<TException>
// needs the Code Contracts binary rewriter (ccrewrite), which no registry here serves; without it
// the framework's call ends the process on .NET and throws ContractException on Mono, even when the
// condition holds. This class checks the condition at run time instead.
using System.Collections.Generic;

namespace System.Diagnostics.Contracts
{
	internal static class Contract
	{
		public static void Requires<TException>(bool condition) where TException : Exception
		{
			Requires<TException>(condition, null);
		}

		public static void Requires<TException>(bool condition, string userMessage) where TException : Exception
		{
			if (!condition)
				throw (TException)Activator.CreateInstance(typeof(TException), userMessage ?? "Precondition failed.");
		}

		public static void Requires(bool condition, string userMessage)
		{
			Requires<ArgumentException>(condition, userMessage);
		}

		public static bool ForAll<T>(IEnumerable<T> collection, Predicate<T> predicate)
		{
			foreach (var item in collection)
				if (!predicate(item))
					return false;
			return true;
		}
	}
}
