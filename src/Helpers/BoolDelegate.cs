using System;
using System.Linq;

namespace ElleLia.Helpers
{
    /// <summary>A veto: every member answers whether something may happen.</summary>
    public delegate bool BoolDelegate();
    public delegate bool BoolDelegate<T>(T p_value);

    /// <summary>How the members' answers are combined: all must agree, or one is enough.</summary>
    public enum BoolDelegateOperation
    {
        AND,
        OR
    }

    public static class BoolDelegateExtensions
    {
        /// <summary>Combines every member's answer; a delegate with no members vetoes nothing.</summary>
        public static bool InvokeAllMembers(this BoolDelegate p_delegate, BoolDelegateOperation p_operation = BoolDelegateOperation.AND) =>
            Combine(p_delegate, p_operation, m => ((BoolDelegate)m)());

        public static bool InvokeAllMembers<T>(this BoolDelegate<T> p_delegate, BoolDelegateOperation p_operation, T p_value) =>
            Combine(p_delegate, p_operation, m => ((BoolDelegate<T>)m)(p_value));

        private static bool Combine(Delegate p_delegate, BoolDelegateOperation p_operation, Func<Delegate, bool> p_invoke)
        {
            if (p_delegate == null) return true;
            Delegate[] members = p_delegate.GetInvocationList();
            return p_operation == BoolDelegateOperation.AND ? members.All(p_invoke) : members.Any(p_invoke);
        }
    }
}

namespace ElleLia.Helpers.Data { }
