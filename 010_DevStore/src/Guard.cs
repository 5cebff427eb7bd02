/*
 * Argument checks that take the parameter as a lambda such as () => items, so that the exception
 * can name it using the member name read from the lambda body.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;

[DebuggerStepThrough]
static class Guard
{
    public static void NotNull<T>(Expression<Func<T>> reference, T value)
    {
        if (value == null)
            throw new ArgumentNullException(GetParameterName(reference), "Parameter cannot be null.");
    }

    public static void NotNullOrEmpty(Expression<Func<string>> reference, string value)
    {
        NotNull(reference, value);
        // NotNull has already run, so value is non-null here.
        if (value.Length == 0)
            throw new ArgumentException("Parameter cannot be empty.", GetParameterName(reference));
    }

    private static string GetParameterName(Expression reference)
    {
        var lambda = reference as LambdaExpression;
        // The name can be read only when the lambda body is a member access, as () => source is.
        var memberExpression = lambda.Body as MemberExpression;
        return memberExpression.Member.Name;
    }
}
