using System;

namespace Teltarex.VsIde.AvrStudio.Debugging.ProcessorView
{
    /// <summary>
    /// Wrapper interface for interaction of Processor View
    /// </summary>
    public interface IProcessorAdapter
    {
        /// <summary>
        /// Acquire a connection to the target simulator/HW
        /// </summary>
        void Connect();

        /// <summary>
        /// Force an update of the processor view register cache
        /// </summary>
        void Refresh();

        /// <summary>
        /// Return the list of register 'keys'
        /// </summary>
        String[] GetRegisterKeys();

        /// <summary>
        /// Get the size (in bytes) of a register
        /// </summary>
        /// <param name="key">Register</param>
        UInt32 GetRegisterSize(String key);

        /// <summary>
        /// Set a value into the register
        /// </summary>
        /// <param name="key">Key of register (value in >GetRegisterKeys() )</param>
        /// <param name="value">Value to set</param>
        /// <returns>Whether set succeded.</returns>
        bool SetRegisterValue(String key, UInt64 value);

        /// <summary>
        /// Get the backend cache value of a register
        /// </summary>
        /// <param name="key">Key of register (value in >GetRegisterKeys() )</param>
        UInt64 GetRegisterValue(String key);

        /// <summary>
        /// True if the register may be written. ProcessorAdapter returns false for keys not in its
        /// snapshot, and true for registers without a "Writeable" property.
        /// </summary>
        bool IsWritable(String key);
    }
}
