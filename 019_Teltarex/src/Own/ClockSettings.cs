/*
 * A user control that wraps a single slider whose value is the clock frequency. The
 * settingFrequency flag separates changes made in code from the user's moves: the Frequency setter
 * and SetupClockControls raise the flag while they change the slider, and the slider's handler
 * raises FrequencyChanged only when the flag is clear. Call SetupClockControls before setting
 * Frequency, because the slider clamps its value to its range, which is 0 to 10 until it is set
 * up.
 */
using System;
using System.Windows.Controls;
using ObvaFen.Services.Tool;

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
    /// <summary>
    /// The interface clock of a tool: a frequency within the clock's range; tells when the user
    /// changes it.
    /// </summary>
    public class ClockSettings : UserControl
    {
        public enum ClockMode
        {
            Guard
        }

        public class FrequencyChangedEventArgs : EventArgs
        {
            public FrequencyChangedEventArgs(ulong frequency)
            {
                Frequency = frequency;
            }

            public ulong Frequency { get; private set; }
        }

        /// <summary>
        /// The slider stores a double, so a frequency round-trips exactly only up to 2^53, and the
        /// getter drops any fraction.
        /// </summary>
        private readonly Slider slider = new Slider();
        /// <summary>
        /// True while code, not the user, is changing the slider.
        /// </summary>
        private bool settingFrequency;

        public ClockSettings()
        {
            Content = slider;
            slider.ValueChanged += (sender, e) =>
            {
                // The frequency is read back from the slider, so it is the clamped and truncated
                // value.
                if (!settingFrequency && FrequencyChanged != null)
                    FrequencyChanged(this, new FrequencyChangedEventArgs(Frequency));
            };
        }

        public event EventHandler<FrequencyChangedEventArgs> FrequencyChanged;

        public ClockMode CurrentClockModeIndex { get; set; }

        public bool ClockModeSelectable { get; set; }

        public ulong Frequency
        {
            get { return (ulong)slider.Value; }
            set
            {
                settingFrequency = true;
                slider.Value = value;
                settingFrequency = false;
            }
        }

        /// <summary>
        /// The range and start value come from the interface's clock.
        /// </summary>
        public void SetupClockControls(IClock clock, bool programming)
        {
            // Setting Minimum, Maximum or Value can each move the slider's value, so the flag
            // covers all three and none of them raises FrequencyChanged. For example, a clock with
            // a range of 100 to 1000 and a default of 500 leaves the slider at 500.
            settingFrequency = true;
            slider.Minimum = clock.MinFrequency;
            slider.Maximum = clock.MaxFrequency;
            slider.Value = clock.DefaultFrequency;
            settingFrequency = false;
        }
    }
}
