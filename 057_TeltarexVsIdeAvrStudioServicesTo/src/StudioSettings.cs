/*
 * Describes programming and debug interfaces as plain data objects, filled in by code in this
 * assembly through the internal Add methods. ProgDbgInterface carries a name, a list of interface
 * types, and a minimum-setting name and value. ClockedInterface adds an optional clock, and
 * JtagInterface adds daisy-chain and external-reset settings. HasSettings is overridden down the
 * hierarchy to tell whether an interface has anything configurable.
 */
using System;
using System.Collections.Generic;
using ObvaFen.Services.Tool;
using System.ComponentModel;
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Services.ToolService
{
    public class Clock : IClock
    {
        /// <summary>
        /// The Frequencies getter returns this same list, so values from AddFrequency and any added
        /// through the IList end up together.
        /// </summary>
        private readonly List<int> m_frequencies = new List<int>();

        public System.String Name { get; set; }
        public ClockType Type { get; set; }
        public System.String Description { get; set; }
        public System.String Unit { get; set; }
        public System.Int32 MaxFrequency { get; set; }
        public System.Int32 MinFrequency { get; set; }
        public System.Int32 DefaultFrequency { get; set; }
        public IList<System.Int32> Frequencies { get { return m_frequencies; } }

        internal void AddFrequency(Int32 freq)
        {
            m_frequencies.Add(freq);
        }
    }

    public class DaisychainSettings : IDaisychainSettings
    {
        public Int32 MaxDevicesBefore { get; set; }
        public Int32 MaxDevicesAfter { get; set; }
        public Int32 MaxBitsBefore { get; set; }
        public Int32 MaxBitsAfter { get; set; }
        public Boolean DaisyChainAutoDetect { get; set; }
    }

    public class ProgDbgInterface : IProgDbgInterface
    {
        /// <summary>
        /// Filled by AddType and returned as-is by InterfaceTypeList.
        /// </summary>
        private readonly List<String> m_interfaceTypeList = new List<String>();

        public System.String Name
        { get; set; }

        internal void AddType(String interfaceType)
        {
            m_interfaceTypeList.Add(interfaceType);
        }

        public IEnumerable<String> InterfaceTypeList
        { get { return m_interfaceTypeList; } }
        /// <summary>
        /// False at the base; subclasses override it when they carry clock or other settings.
        /// </summary>
        public virtual System.Boolean HasSettings() { return false; }

        /// <summary>
        /// Gets or sets minimum value of user setting.
        /// </summary>
        public Int32 MinimumPropertyValue { get; set; }

        /// <summary>
        /// Gets or sets name of the property that has the minimum user setting set
        /// for this interface.
        /// </summary>
        public String MinimumPropertyName { get; set; }

        /// <summary>
        /// Returns the name of the interface.
        /// </summary>
        public override string ToString() { return this.Name; }
    }

    public class ClockedInterface : ProgDbgInterface, IClockedInterface
    {

        public IClock InterfaceClock { get; set; }

        /// <summary>
        /// True only once InterfaceClock is assigned.
        /// </summary>
        public override bool HasSettings() { return InterfaceClock != null; }
    }

    public class JtagInterface : ClockedInterface, IJtagInterface
    {

        public IDaisychainSettings DaisyChain { get; set; }
        #region IDebugSettings Members
        public override bool HasSettings()
        {
            // Daisy-chain settings alone are enough, so with DaisyChain set and InterfaceClock
            // null this still returns true.
            return DaisyChain != null || base.HasSettings();
        }
        #endregion
        #region IJTAGInterface Members

        /// <summary>
        /// ExternalReset is a plain property and does not affect HasSettings.
        /// </summary>
        public JtagUseExternalReset ExternalReset { get; set; }
        #endregion
    }

    public class IspInterface : ClockedInterface, IIspInterface
    {
    }

    public class PdiInterface : ClockedInterface, IPdiInterface
    {
    }


    public class UpdiInterface : ClockedInterface, IUpdiInterface
    {
        public override bool HasSettings()
        {
            // True whether or not InterfaceClock is set, unlike the other clocked interfaces.
            return true;
        }
    }

    public class AWireInterface : ClockedInterface, IAWireInterface
    {
    }

    public class SwdInterface : ClockedInterface, ISwdInterface
    {
    }
}
