using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using ObvaFen.Services.Tool;

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
    /// <summary>
    /// The interface clock of a tool: its frequency within the clock's range, and the clock mode where it can be chosen.
    /// </summary>
    public class ClockSettings : UserControl
    {
        public enum ClockMode
        {
            Normal,
            Guard
        }

        public class FrequencyChangedEventArgs : EventArgs
        {
        }

        private readonly TextBox frequencyBox = new TextBox { MinWidth = 80, Margin = new Thickness(3) };
        private readonly Label unitLabel = new Label();
        private readonly ComboBox modeCombo = new ComboBox { Margin = new Thickness(3), ItemsSource = Enum.GetValues(typeof(ClockMode)) };
        private ulong frequency;
        private IClock clock;

        public event EventHandler<FrequencyChangedEventArgs> FrequencyChanged;

        public ClockSettings()
        {
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(new Label { Content = "Clock" });
            panel.Children.Add(frequencyBox);
            panel.Children.Add(unitLabel);
            panel.Children.Add(modeCombo);
            Content = panel;
            modeCombo.SelectedIndex = 0;
            frequencyBox.LostFocus += (s, e) => ReadFrequency();
            modeCombo.SelectionChanged += (s, e) => frequencyBox.IsEnabled = CurrentClockModeIndex != ClockMode.Guard;
            ClockModeSelectable = false;
        }

        public ulong Frequency
        {
            get { return frequency; }
            set
            {
                frequency = value;
                frequencyBox.Text = value.ToString(CultureInfo.InvariantCulture);
            }
        }

        public ClockMode CurrentClockModeIndex
        {
            get { return (ClockMode)modeCombo.SelectedIndex; }
            set { modeCombo.SelectedIndex = (int)value; }
        }

        public bool ClockModeSelectable
        {
            get { return modeCombo.Visibility == Visibility.Visible; }
            set { modeCombo.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Takes the range and unit of the clock; the frequency starts at the clock's default, told as a change when notify is set.
        /// </summary>
        public void SetupClockControls(IClock clock, bool notify)
        {
            this.clock = clock;
            unitLabel.Content = clock.Unit;
            Frequency = (ulong)clock.DefaultFrequency;
            if (notify && FrequencyChanged != null)
            {
                FrequencyChanged(this, new FrequencyChangedEventArgs());
            }
        }

        /// <summary>
        /// A typed frequency outside the clock's range, or not a number, is put back to the last one.
        /// </summary>
        private void ReadFrequency()
        {
            ulong typed;
            if (!ulong.TryParse(frequencyBox.Text, NumberStyles.Integer, CultureInfo.InvariantCulture, out typed)
                || (clock != null && (typed < (ulong)clock.MinFrequency || typed > (ulong)clock.MaxFrequency)))
            {
                Frequency = frequency;
                return;
            }
            if (typed == frequency)
            {
                return;
            }
            Frequency = typed;
            if (FrequencyChanged != null)
            {
                FrequencyChanged(this, new FrequencyChangedEventArgs());
            }
        }
    }
}
