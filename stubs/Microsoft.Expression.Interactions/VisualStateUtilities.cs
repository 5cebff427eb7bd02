// Stand-in for the XAML interactions library (outside code, not served by any registry):
// visual states of an element, and the method-call action the store dialogs name.
using System.Collections;
using System.Windows;

namespace Microsoft.Expression.Interactivity
{
    public static class VisualStateUtilities
    {
        public static IList GetVisualStateGroups(FrameworkElement targetObject)
        {
            return VisualStateManager.GetVisualStateGroups(targetObject);
        }

        public static bool GoToState(FrameworkElement element, string stateName, bool useTransitions)
        {
            return VisualStateManager.GoToElementState(element, stateName, useTransitions) || VisualStateManager.GoToState(element, stateName, useTransitions);
        }
    }
}

namespace Microsoft.Expression.Interactivity.Core
{
    public class CallMethodAction : DependencyObject
    {
    }
}
