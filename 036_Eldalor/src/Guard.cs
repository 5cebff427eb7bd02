/*
 * Argument checks that throw using the parameter name read from a lambda such as () => x.
 */
using System;
using System.Diagnostics;
using System.Linq.Expressions;

[DebuggerStepThrough]
internal static class Guard
{
    public static void NotNull<T>(Expression<Func<T>> reference, T value)
    {
        if (value == null)
            throw new ArgumentNullException(GetParameterName(reference), "Parameter cannot be null.");
    }

    public static void NotNullOrEmpty(Expression<Func<string>> reference, string value)
    {
        NotNull(reference, value);
        // This runs after the null check, because reading Length on null would throw.
        if (value.Length == 0)
            throw new ArgumentException("Parameter cannot be empty.", GetParameterName(reference));
    }

    private static string GetParameterName(Expression reference)
    {
        var lambdaExpression = reference as LambdaExpression;
        // This expects the lambda body to be a member access, as with a captured local or field.
        var memberExpression = lambdaExpression.Body as MemberExpression;
        return memberExpression.Member.Name;
    }
}
