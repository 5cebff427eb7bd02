/*
 * Typed wrappers over IServiceProvider.GetService. The Try forms cast whatever comes back, null
 * included. The other forms throw InvalidOperationException naming the requested type when the
 * lookup yields null.
 */
using System;
using System.Globalization;

static class ServiceProviderExtensions
{
    public static T TryGetService<T>(this IServiceProvider provider)
    {
        return (T)provider.GetService(typeof(T));
    }

    public static T GetService<T>(this IServiceProvider provider)
    {
        var result = (T)provider.GetService(typeof(T));
        if (result == null)
            throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, "Required service '{0}' not found.", typeof(T)));

        return result;
    }

    /// <summary>
    /// The two-type forms look the service up under one type and cast the result to another, for
    /// services registered under an identifier type distinct from the interface they are used
    /// through.
    /// </summary>
    public static TService TryGetService<TRegistration, TService>(this IServiceProvider provider)
    {
        return (TService)provider.GetService(typeof(TRegistration));
    }

    public static TService GetService<TRegistration, TService>(this IServiceProvider provider)
    {
        var result = (TService)provider.GetService(typeof(TRegistration));
        if (result == null)
            throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, "Required service '{0}' not found.", typeof(TRegistration)));

        return result;
    }
}
