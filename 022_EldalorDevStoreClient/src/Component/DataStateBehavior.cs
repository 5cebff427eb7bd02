/*
 * Switches a WPF element between its visual states according to a bound value. Changes to Value,
 * Binding or DefaultState all lead to Evaluate, which turns Value into a state name with ToString,
 * falls back to DefaultState when the element has no state of that name, and moves there with
 * transitions. On attach, DefaultState is checked against the element's states, either at once if
 * the parent is already loaded or on the Loaded event, and an exception is thrown if it matches
 * none. Detaching removes that Loaded handler.
 */
namespace Eldalor.DevStore.Client.Component
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Interactivity;

    public class DataStateBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Its value is never read; a change only triggers Evaluate, so binding it to any source
        /// re-applies the state whenever that source changes.
        /// </summary>
        public static readonly DependencyProperty BindingProperty = DependencyProperty.Register(
            "Binding", typeof(object), typeof(DataStateBehavior), new PropertyMetadata(OnBindingChanged));

        public static readonly DependencyProperty DefaultStateProperty = DependencyProperty.Register(
            "DefaultState", typeof(string), typeof(DataStateBehavior), new PropertyMetadata(OnDefaultStateChanged));

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(object), typeof(DataStateBehavior), new PropertyMetadata(OnValueChanged));

        public virtual object Binding
        {
            get { return GetValue(BindingProperty); }
            set { SetValue(BindingProperty, value); }
        }

        public virtual string DefaultState
        {
            get { return (string)GetValue(DefaultStateProperty); }
            set { SetValue(DefaultStateProperty, value); }
        }

        /// <summary>
        /// Flattens the states of every group on the target into one list, which is empty while no
        /// element is attached.
        /// </summary>
        private IEnumerable<VisualState> TargetedVisualStates
        {
            get
            {
                List<VisualState> list = new List<VisualState>();
                if (TargetObject != null)
                {
                    foreach (VisualStateGroup visualStateGroup in Microsoft.Expression.Interactivity.VisualStateUtilities.GetVisualStateGroups(TargetObject))
                    {
                        foreach (VisualState visualState in visualStateGroup.States)
                        {
                            list.Add(visualState);
                        }
                    }
                }
                return list;
            }
        }

        private FrameworkElement TargetObject
        {
            get { return AssociatedObject; }
        }

        public virtual object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private void Evaluate()
        {
            if (TargetObject != null)
            {
                // A null Value selects DefaultState directly. For example, a bool true gives
                // "True", which matches only a state named exactly "True" because the name
                // comparison is case-sensitive.
                string stateName = Value != null ? Value.ToString() : DefaultState;
                if (!IsValidStateName(stateName))
                {
                    stateName = DefaultState;
                }

                Microsoft.Expression.Interactivity.VisualStateUtilities.GoToState(TargetObject, stateName, true);
            }
        }

        internal static bool IsElementLoaded(FrameworkElement element)
        {
            return element.IsLoaded;
        }

        /// <summary>
        /// Kept so that OnDetaching can unhook the same delegate that was added on attach.
        /// </summary>
        private RoutedEventHandler attachedLoadedHandler;

        protected override void OnAttached()
        {
            base.OnAttached();
            ValidateStateNamesDeferred();
        }

        protected override void OnDetaching()
        {
            if (this.attachedLoadedHandler != null)
            {
                this.AssociatedObject.Loaded -= this.attachedLoadedHandler;
                this.attachedLoadedHandler = null;
            }
            base.OnDetaching();
        }

        private static void OnBindingChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((DataStateBehavior)obj).Evaluate();
        }

        private static void OnDefaultStateChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var dataStateBehavior = (DataStateBehavior)obj;
            // Before the behavior is attached there are no states to check, so any value is
            // accepted here and is checked later, on attach.
            if (dataStateBehavior.AssociatedObject != null && !dataStateBehavior.IsValidStateName(dataStateBehavior.DefaultState))
            {
                throw new ArgumentException("Invalid DefaultState value.");
            }
            dataStateBehavior.Evaluate();
        }

        private static void OnValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((DataStateBehavior)obj).Evaluate();
        }

        private bool IsValidStateName(string stateName)
        {
            // A name is never valid while the behavior is unattached, or when the name is null or
            // empty, so Evaluate falls back to DefaultState in those cases.
            if (AssociatedObject != null && !string.IsNullOrEmpty(stateName))
            {
                foreach (VisualState visualState in TargetedVisualStates)
                {
                    if (stateName == visualState.Name)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private void ValidateStateNamesDeferred()
        {
            RoutedEventHandler loadedHandler = null;
            // Readiness is judged by the parent's IsLoaded. When the element has no
            // FrameworkElement parent, validation waits for the element's own Loaded event.
            var element = this.AssociatedObject.Parent as FrameworkElement;
            if (element != null && IsElementLoaded(element))
            {
                this.ValidateStateNames();
                return;
            }

            // The handler stays until detach, so each Loaded event, including a reload, validates
            // again and re-applies the state.
            this.AssociatedObject.Loaded += this.attachedLoadedHandler = loadedHandler = (o, e) => { this.ValidateStateNames(); };
        }

        private void ValidateStateNames()
        {
            // An invalid DefaultState stops here with an exception, before Evaluate would use it
            // as the fallback state.
            if (!IsValidStateName(DefaultState))
            {
                throw new ArgumentException("Invalid DefaultState value.");
            }

            Evaluate();
        }
    }
}
