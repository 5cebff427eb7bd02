/*
 * Argument checks that take a lambda such as () => name and read the parameter's name from the
 * expression tree to put into the thrown exception.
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
        // Runs only after NotNull has passed, so Length is never read on null.
        if (value.Length == 0)
            throw new ArgumentException("Parameter cannot be empty.", GetParameterName(reference));
    }

    static string GetParameterName(Expression reference)
    {
        var lambda = (reference as LambdaExpression);
        // A lambda that captures a parameter has a member access as its body, which is what this
        // expects.
        var memberExpr = lambda.Body as MemberExpression;
        return memberExpr.Member.Name;
    }
}
