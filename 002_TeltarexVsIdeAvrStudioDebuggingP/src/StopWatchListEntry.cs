using System;
using System.Linq;

namespace Teltarex.VsIde.AvrStudio.Debugging.ProcessorView
{
    /// <summary>
    /// Handle 'stopwatch' input
    /// </summary>
    public class StopWatchListEntry : ProcessorListEntry
    {
        // Always show the real value of the stopwatch.
        override public bool IsChanged
        {
            get
            {
                return false;
            }
        }


        private double m_elapsed;
        /// <summary>
        /// Elapsed seconds. The new Value hides the base property. Code holding a ProcessorListEntry
        /// reference reads the base value, which this class never sets.
        /// </summary>
        new public double Value
        {
            get
            {
                return m_elapsed;
            }
            protected set
            {
                m_elapsed = value;
           
                // Update the content
                FormatContent();
                OnPropertyChanged("Value");
            }
        }


        public StopWatchListEntry(string key, string name, IProcessorAdapter adapter) 
            : base(key,adapter)
        {
            Name = name;
            ToolTip = Resources.StopWatchTooltip;
            // Use this trick to set the freqency based on the frequency text.
            // Can't do event subscription since we fall under ProcessorViewModel
            var freqEntry = new FrequencyListEntry("foo","foo", adapter);
            // A temporary FrequencyListEntry is created only to read the saved frequency from
            // settings.
            SetFrequency(freqEntry.Value);
        }

        override public void SetValue(UInt64 value)
        {
            // This is what stop watch does: resets it self
            Update();
        }

        override public void SetValue(string stringValue)
        {
            Update();
        }

        override public void Update()
        {
            
            // Only valid if CYCLE_COUNTER is around
            if (Adapter.GetRegisterKeys().Contains("CYCLE_COUNTER"))
            {
                // 3500000 cycles at 1000000 Hz gives 3.5 s.
                Value = (double)Adapter.GetRegisterValue("CYCLE_COUNTER") / m_currentclock;
                IsEnabled = true;            
            }
            else
            {
                IsEnabled = false;
                ToolTip = Resources.NoStopwatch;
            }
        }

        override protected void FormatContent()
        {
            Content = string.Format("{0:F3} µs", Value * 1e6);
        }

        // Note: Not currently used, use this method to trigger an event in the real register PC...
        public void Trigger()
        {
        }

        /// <summary>
        /// Starts at 1 and ignores zero, so the division in Update never divides by zero.
        /// </summary>
        private UInt64 m_currentclock = 1;
        internal void SetFrequency(ulong frequency)
        {
            if(frequency!=0)
                m_currentclock = frequency;
        }
    }
}
