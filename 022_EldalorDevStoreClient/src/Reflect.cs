namespace Eldalor.DevStore.Client
{
    using System;
    using System.ComponentModel;
    using System.Linq.Expressions;

    /// <summary>
    /// Member names taken from expressions, so that renames follow.
    /// </summary>
    internal static class Reflect<TTarget>
    {
        public static string GetPropertyName<TProperty>(Expression<Func<TTarget, TProperty>> property)
        {
            return Reflect.GetMemberName(property);
        }
    }

    internal static class Reflect
    {
        internal static string GetMemberName(LambdaExpression expression)
        {
            var body = expression.Body is UnaryExpression ? ((UnaryExpression)expression.Body).Operand : expression.Body;
            return ((MemberExpression)body).Member.Name;
        }

        /// <summary>
        /// Raises the handler, if any, for the property the expression names.
        /// </summary>
        public static void RaiseChanged<TProperty>(this object sender, PropertyChangedEventHandler handler, Expression<Func<TProperty>> property)
        {
            if (handler != null)
                handler(sender, new PropertyChangedEventArgs(GetMemberName(property)));
        }
    }
}
