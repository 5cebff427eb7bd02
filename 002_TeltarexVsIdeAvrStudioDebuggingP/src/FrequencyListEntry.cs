/*
 * A list row that holds the user's clock frequency in hertz. The value is kept in the per-user
 * ProcessorViewSettings (default 1000000), not read from the target. Edits are parsed as
 * megahertz, then stored and saved at once. Each Value change raises PropertyChanged, which the
 * view model uses to feed the stopwatch.
 */
using System;
using System.Linq;

namespace Teltarex.VsIde.AvrStudio.Debugging.ProcessorView
{
    public class FrequencyListEntry : ProcessorListEntry
    {
        public FrequencyListEntry(string key, string name, IProcessorAdapter adapter)
            : base(key, adapter)
        {
            Name = name;
            Value = ProcessorViewSettings.Default.Frequency;
        }

        ~FrequencyListEntry()
        {
            ProcessorViewSettings.Default.Save();
        }

        override public void SetValue(ulong value)
        {
            Value = value;
            ProcessorViewSettings.Default.Frequency = Value;
            ProcessorViewSettings.Default.Save();
            // Refresh to get actual values
            Update();
        }

        override public void SetValue(string valueString)
        {
            // Strip 'MHz'
            if( double.TryParse( valueString.Replace("MHz",""), out double value ) ){
                // Input is in megahertz: "16 MHz" parses to 16 and is stored as 16000000 Hz. Text
                // that does not parse just redisplays the current value.
                SetValue( (ulong)(value * 1e6));
            } else{
                Update();
            }
        }

        override public void Update()
        {
            // Only valid if CYCLE_COUNTER is around
            if (Adapter.GetRegisterKeys().Contains("CYCLE_COUNTER"))
            {
                // Setting the old value equal to the current one keeps IsChanged false, so a
                // frequency edit is not highlighted like a register change.
                m_oldValue = Value;
                IsEnabled = true;
                double mhz = Value / 1e6;
                Content = string.Format("{0:F3} MHz", mhz);
                ToolTip = Resources.FrequencyToolTip;
            }
            else
            {
                IsEnabled = false;
                ToolTip = Resources.NoFrequency;
            }
        }
        
    }
}
