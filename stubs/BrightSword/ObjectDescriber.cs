// Stands in for the third-party BrightSword.SwissKnife library (no package registry here serves it):
// only its member-name describer, which gives the name of the member an expression reads.
using System;
using System.Linq.Expressions;

namespace BrightSword.SwissKnife
{
    public static class ObjectDescriber
    {
        public static string GetName<T>(this Expression<Func<T>> expression)
        {
            return MemberName(expression.Body);
        }

        public static string GetName<T, TResult>(Expression<Func<T, TResult>> expression)
        {
            return MemberName(expression.Body);
        }

        private static string MemberName(Expression body)
        {
            var unary = body as UnaryExpression;
            return ((MemberExpression)(unary != null ? unary.Operand : body)).Member.Name;
        }
    }
}
