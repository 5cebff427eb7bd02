using Clide;
using System.Windows;
namespace Eldalor.DevStore.Client
{
    using Microsoft.Practices.ServiceLocation;
    /// <summary>Extensions for the <see cref="IDialogWindowFactory"/> interface.</summary>
    public static class IDialogWindowFactoryExtensions
    {
        /// <summary>
        /// Creates a dialog window of the specified type and instantiates the dialog's ViewModel as the DataContext if the type matches the name.
        /// </summary>
        /// <typeparam name="TView">The Type of the view to display.</typeparam>
        /// <typeparam name="TContext">The Type of view model/context to set to instantiate and set as the View's DataContext.</typeparam>
        /// <param name="factory">The factory used to create the dialog window.</param>
        /// <param name="serviceLocator">Service locator used to resolve and instantiate the DataContext instance.</param>
        /// <returns>The dialog window view.</returns>
        public static TView CreateDialog<TView, TContext>(this IDialogWindowFactory factory, IServiceLocator serviceLocator)
            where TView : IDialogWindow,new()
        {
            // The DataContext is set only when the view is a FrameworkElement; other IDialogWindow
            // types come back without a view model.
            var view = factory.CreateDialog<TView>();
            var element = view as FrameworkElement;
            if (element != null)
            {
                // TContext is resolved fresh from the service locator, so the dialog gets whatever
                // lifetime that registration defines.
                var viewModel = serviceLocator.GetInstance<TContext>();
                element.DataContext = viewModel;
            }

            return view;
        }
    }
}
