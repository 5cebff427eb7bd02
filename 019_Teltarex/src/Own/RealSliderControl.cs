/*
 * A WPF slider that copies its Value into a two-way bindable SetPoint property and raises
 * SetPointChanged on every value change.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
    /// <summary>
    /// A slider for a real-valued setpoint; tells when the user moves it.
    /// </summary>
    public class RealSliderControl : Slider
    {
        /// <summary>
        /// Binds two-way by default, so a binding to SetPoint writes the slider's value back to its
        /// source without Mode=TwoWay.
        /// </summary>
        public static readonly DependencyProperty SetPointProperty =
            DependencyProperty.Register("SetPoint", typeof(double), typeof(RealSliderControl), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public event EventHandler SetPointChanged;

        public double SetPoint
        {
            get { return (double)GetValue(SetPointProperty); }
            set { SetValue(SetPointProperty, value); }
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            // The copy runs only from Value to SetPoint: setting SetPoint does not move the
            // slider.
            SetPoint = newValue;
            // Raised for every Value change, including those made in code and not only the user's
            // drags.
            SetPointChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
