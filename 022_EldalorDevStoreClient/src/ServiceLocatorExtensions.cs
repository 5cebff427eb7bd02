namespace Eldalor.DevStore.Client
{
    using Microsoft.Practices.ServiceLocation;

    /// <summary>Typed service look-ups on the <see cref="IServiceLocator"/>.</summary>
    internal static class ServiceLocatorExtensions
    {
        public static TService GetService<TService>(this IServiceLocator serviceLocator)
        {
            return (TService)serviceLocator.GetService(typeof(TService));
        }

        public static TService GetService<TRegistration, TService>(this IServiceLocator serviceLocator)
        {
            return (TService)serviceLocator.GetService(typeof(TRegistration));
        }
    }
}
