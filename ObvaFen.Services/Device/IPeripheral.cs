/*
 * Models a device's modules as a tree. A peripheral holds register groups, which can nest further
 * groups. Each group holds registers, each register holds bitfields, and a bitfield can carry a
 * value group of named values. DeviceExtensions finds registers by walking this tree from every
 * peripheral, and AvrDeviceProxy reads bitfield names and masks from it.
 */
using System.Collections.Generic;

namespace ObvaFen.Services.Device
{
    /// <summary>
    /// A module instance of a device with its register groups.
    /// </summary>
    public interface IPeripheral
    {
        string Name { get; }
        string Caption { get; }
        string Doc { get; }
        IList<IRegisterGroup> RegisterGroups { get; }
        IList<IValueGroup> ValueGroups { get; }
        IDictionary<string, string> Parameters { get; }
    }

    /// <summary>
    /// A module as declared once in a device description, before it is placed as peripherals.
    /// </summary>
    public interface IModule
    {
        string Doc { get; }
        IList<IRegisterGroup> RegisterGroups { get; }
        IList<IValueGroup> ValueGroups { get; }
    }

    public interface IRegisterGroup
    {
        string Name { get; }
        string Caption { get; }
        string Icon { get; }
        string Doc { get; }
        /// <summary>
        /// Address and AddressSpace have setters, so a group's placement can be set after it is
        /// read.
        /// </summary>
        uint Address { get; set; }
        uint Size { get; }
        IAddressSpace AddressSpace { get; set; }
        IList<IRegister> Registers { get; }
        /// <summary>
        /// Groups nest to any depth, and DeviceExtensions.AllRegisters walks them recursively to
        /// collect every register.
        /// </summary>
        IList<IRegisterGroup> RegisterGroups { get; }
        IList<IMode> Modes { get; }
    }

    public interface IRegister
    {
        string Name { get; }
        string Text { get; }
        uint Address { get; set; }
        uint Offset { get; }
        uint Size { get; }
        int InitVal { get; }
        uint Mask { get; }
        EnumReadWrite ReadWrite { get; }
        EnumRegisterAccess Access { get; }
        IList<IBitfield> Bitfields { get; }
        string Icon { get; }
        IList<IMode> Modes { get; }
    }

    public interface IBitfield
    {
        string Name { get; }
        string Caption { get; }
        /// <summary>
        /// AvrDeviceProxy.GetStoredRegisterBitMask returns this mask for a named bit, and 0 when
        /// the register or bit is not found.
        /// </summary>
        uint Mask { get; }
        IValueGroup Values { get; }
    }

    public interface IValueGroup
    {
        string Name { get; }
        string Caption { get; }
        IList<IValue> Value { get; }
    }

    public interface IValue
    {
        string Name { get; }
        string Caption { get; }
        int Content { get; }
    }

    /// <summary>
    /// An operating mode of a register group, told apart by a qualifier bitfield.
    /// </summary>
    public interface IMode
    {
        string Name { get; }
        string Caption { get; }
        string Qualifier { get; }
        string QualifierMask { get; }
        string QualifierValue { get; }
    }

    public interface IInterruptGroup
    {
    }

    public interface ISignal
    {
    }

    public enum EnumReadWrite
    {
        Undefined,
        ReadOnly,
        WriteOnly,
        ReadWrite,
        /// <summary>
        /// These three are aliases with the same underlying values as ReadOnly and WriteOnly, so
        /// parsing "READONLY" gives ReadOnly. ToString of such a value may return any one of the
        /// names that share it.
        /// </summary>
        Read = ReadOnly,
        READONLY = ReadOnly,
        WRITEONLY = WriteOnly
    }

    public enum EnumRegisterAccess
    {
    }
}
