/*
 * Implements IProcessorModel with a ProcessorAdapter that is connected at construction, and
 * classifies the launched target's device for the view model. GetDeviceArch also caches the device
 * in Device, which the view model reads right after calling it.
 */
using System;
using System.Linq;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Services.TargetService;

namespace Teltarex.VsIde.AvrStudio.Debugging.ProcessorView
{
    public class ProcessorModel : IProcessorModel
    {
        private IProcessorAdapter m_adapter;
        public IProcessorAdapter Adapter
        {
            get
            {
                return m_adapter;
            }

            private set{
                m_adapter = value;
            }
        }

        private global::ObvaFen.Services.Device.IDevice m_device;
        public global::ObvaFen.Services.Device.IDevice Device{
            get { return m_device; }
        }

        public ProcessorModel()
        {
            SetAdapter(new ProcessorAdapter());        
        }

        internal void SetAdapter(IProcessorAdapter adapter)
        {
            m_adapter = adapter;
            m_adapter.Connect();
        }

        public string GetDeviceArch()
        {
            ITargetService service = ATServiceProvider.GetService<STargetService, ITargetService>();
            if (service != null)
            {
                Target tgt = service.GetLaunchedTarget();
                if (tgt != null)
                {
                    m_device = tgt.Device;
                    if( m_device != null)
                    { 
                        // Matching is case-insensitive and by substring. An architecture
                        // containing "cortex", such as "Cortex-M23", gives "CORTEX", and anything
                        // matching neither "avr8" nor "cortex" is reported as "AVR32".
                        if (m_device.Architecture.ToLower().Contains("avr8"))
                            return "AVR8";
                        else if (m_device.Architecture.ToLower().Contains("cortex"))
                            return "CORTEX";
                        else
                            return "AVR32";
                    }
                }
            }

            // Returns empty when there is no service, launched target or device. Without a service
            // or target, Device keeps its previous value.
            return string.Empty;

        }

    }
}
