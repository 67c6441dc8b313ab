/*
 * Turns a lambda that reads one member, such as x => x.Name, into that member's name.
 */
using System;
using System.Linq.Expressions;

namespace VALNEVIK.Huxley.Utilities.Reflection
{
    public static class ObjectDescriber
    {
        /// <summary>The name of the member an expression such as () => Record.Name reads.</summary>
        public static string GetName<T, TResult>(Expression<Func<T, TResult>> expression)
        {
            return MemberName(expression.Body);
        }

        public static string GetName<T>(Expression<Func<T>> expression)
        {
            return MemberName(expression.Body);
        }

        private static string MemberName(Expression body)
        {
            // A value-type member read as object is wrapped in a Convert node, which is peeled off
            // first. Any body that is not then a member access throws InvalidCastException.
            if (body is UnaryExpression)
            {
                body = ((UnaryExpression)body).Operand;
            }
            return ((MemberExpression)body).Member.Name;
        }
    }
}
