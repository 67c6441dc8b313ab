using System;
using System.Linq.Expressions;

namespace BrightSword.SwissKnife
{
    public static class ObjectDescriber
    {
        /// <summary>The name of the member an expression such as slip => slip.Rate reads.</summary>
        public static string GetName<T, TResult>(Expression<Func<T, TResult>> expression)
        {
            var body = expression.Body;
            if (body is UnaryExpression)
            {
                body = ((UnaryExpression)body).Operand;
            }
            return ((MemberExpression)body).Member.Name;
        }
    }
}
