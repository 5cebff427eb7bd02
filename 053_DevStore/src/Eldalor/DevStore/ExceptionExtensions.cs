/*
 * Adds two exception helpers: a check against a fixed set of exception types counted as critical,
 * and message formatting where the exception's message becomes argument {0} of a caller's format
 * string. FormatMessage casts to dynamic so the overload is chosen at run time from the
 * exception's actual type. An AggregateException therefore reports all of its inner messages
 * instead of its own.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Eldalor.DevStore;

namespace Eldalor.DevStore
{
    /// <summary>
    /// Provides some support extensions methods to the standard <see cref="Exception"/> class.
    /// </summary>
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Filled once by the static constructor and only read afterwards.
        /// </summary>
        private static HashSet<Type> criticalExceptions = new HashSet<Type>();

        static ExceptionExtensions()
        {
            criticalExceptions.Add(typeof(OutOfMemoryException));
            criticalExceptions.Add(typeof(StackOverflowException));
            criticalExceptions.Add(typeof(AccessViolationException));
            criticalExceptions.Add(typeof(AppDomainUnloadedException));
            criticalExceptions.Add(typeof(BadImageFormatException));
            criticalExceptions.Add(typeof(DivideByZeroException));
        }

        /// <summary>
        /// Determines whether the exception is “critical”.
        /// </summary>
        /// <param name="ex">The exception to check.</param>
        public static bool IsCriticalException(this Exception ex)
        {
            // Only the exact runtime type is matched, so a subclass of a listed type is not
            // treated as critical.
            return criticalExceptions.Contains(ex.GetType());
        }

        public static string FormatMessage(this Exception exception, string format, params object[] args)
            => FormatMessageImpl((dynamic)exception, format, args);

        static string FormatMessageImpl(this Exception exception, string format, params object[] args)
        {
            var message = GetMessage(exception);
            return FormatString(format, message, args);
        }

        static string FormatMessageImpl(AggregateException exception, string format, params object[] args)
        {
            // Each inner exception's message goes on its own line, in the order of
            // InnerExceptions.
            var message = string.Join(Environment.NewLine, exception.InnerExceptions.Cast<dynamic>().Select(ex => GetMessage(ex)));
            return FormatString(format, message, args);
        }

        static string FormatString(string format, string message, params object[] args)
            => string.Format(CultureInfo.CurrentCulture, format, new[] { message }.Concat(args).ToArray());
        

        static string GetMessage(Exception exception)
            => exception.Message;
    }
}
