// The data breakpoint contracts: breakpoints on data locations, their settings and their events.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using Microsoft.VisualStudio.Debugger.Interop;

namespace ObvaFen.Services
{
    /// <summary>
    /// The Guid attribute fixes the GUID of this id type, which
    /// ATServiceProvider.DataBreakpointService uses as its lookup key, so the service must be
    /// registered under this type.
    /// </summary>
    [Guid("804f0a80-c801-4b4b-a8b8-4fc951b13b49")]
    public interface SDataBreakpointService
    {
    }

    public interface IDataBreakpointService
    {
        void AddBreakpoint(DataBreakpointConfig config);
        void AddBreakpoint(string location, DataBreakpointAccessMode accessMode);
        void AddSimulatorBreakpoint(string location, DataBreakpointAccessMode accessMode, uint byteCount);
        IEnumerable<IDataBreakpoint> DataBreakpoints { get; }
        IDataBreakpoint GetDataBreakpoint(string id);
        void Enable(string id);
        void Disable(string id);
        void Remove(string id);
        void RemoveAll();
        /// <summary>
        /// Takes the current hit count alongside the hit-count settings; the hit-count dialog takes
        /// that count by ref, so it can hand back a changed count to pass here.
        /// </summary>
        void ChangeHitCountCondition(string id, DataBreakpointHitCountInfo hitCountInfo, uint currentHitCount);
        void ChangeWhenHitInformation(string id, DataBreakpointTriggerInfo triggerInfo);
        void RefreshDataBreakpoints();
        void BindAll();
        void UnbindAll();
    }

    [Guid("b4392e99-cbb2-44d7-8f32-9526f2719b66")]
    public interface SDataBreakpointDialogService
    {
    }

    public interface IDataBreakpointDialogService
    {
        DataBreakpointConfig ShowDataBreakpointDialog();
        DataBreakpointConfig ShowDataBreakpointDialog(DataBreakpointConfig config);
        DataBreakpointHitCountInfo ShowDataBreakpointHitCountDialog(DataBreakpointHitCountInfo hitCountInfo, ref uint currentHitCount);
        DataBreakpointTriggerInfo ShowDataBreakpointWhenHitDialog(DataBreakpointTriggerInfo triggerInfo);
        MessageBoxResult ShowMessageBox(string text, string caption, MessageBoxButton button, MessageBoxImage icon);
    }

    public interface IDataBreakpoint
    {
        /// <summary>
        /// The string that every id-taking method of IDataBreakpointService uses to find this
        /// breakpoint.
        /// </summary>
        string Id { get; }
        DataBreakpointState State { get; }
        string Message { get; }
        string Address { get; }
        uint CurrentHitCount { get; }
        DataBreakpointConfig Config { get; }
    }

    /// <summary>
    /// What a data breakpoint is set on and when it breaks; saved with the solution.
    /// </summary>
    [Serializable]
    public class DataBreakpointConfig
    {
        public bool Enable { get; set; }
        public DataBreakpointConfigType ConfigType { get; set; }
        public string Location { get; set; }
        public string DataType { get; set; }
        public DataBreakpointAccessMode AccessMode { get; set; }
        /// <summary>
        /// ByteCount and LocationMask are nullable, so a config may leave them unset;
        /// AddSimulatorBreakpoint takes a byte count as a separate argument.
        /// </summary>
        public uint? ByteCount { get; set; }
        public int? LocationMask { get; set; }
        public DataMask DataMask { get; set; }
        public DataBreakpointCondition Condition { get; set; }
        public DataBreakpointHitCountInfo HitCountInfo { get; set; }
        public DataBreakpointTriggerInfo TriggerInfo { get; set; }

        /// <summary>
        /// A copy that shares no settings object with this one.
        /// </summary>
        public DataBreakpointConfig Clone()
        {
            // MemberwiseClone copies the value and string properties, but the four settings
            // objects would still be shared; the steps below give the clone its own copy of each
            // non-null one, so setting clone.HitCountInfo.HitCount to 5 leaves the original's
            // count unchanged.
            DataBreakpointConfig clone = (DataBreakpointConfig)MemberwiseClone();
            // A null settings object stays null in the clone; a new property added to any of these
            // four classes, or a new class-typed property here, must also be copied in these
            // steps, or it is lost or shared.
            if (DataMask != null)
                clone.DataMask = new DataMask { CompareData = DataMask.CompareData, CompareDataMask = DataMask.CompareDataMask };
            if (Condition != null)
                clone.Condition = new DataBreakpointCondition { ConditionType = Condition.ConditionType, ConditionInput1 = Condition.ConditionInput1, ConditionInput2 = Condition.ConditionInput2 };
            if (HitCountInfo != null)
                clone.HitCountInfo = new DataBreakpointHitCountInfo { HitCountType = HitCountInfo.HitCountType, HitCount = HitCountInfo.HitCount };
            if (TriggerInfo != null)
                clone.TriggerInfo = new DataBreakpointTriggerInfo { IsEnabled = TriggerInfo.IsEnabled, Message = TriggerInfo.Message, ContinueExecution = TriggerInfo.ContinueExecution };
            return clone;
        }
    }

    [Serializable]
    public class DataMask
    {
        public int CompareData { get; set; }
        public int CompareDataMask { get; set; }
    }

    [Serializable]
    public class DataBreakpointCondition
    {
        public DataBreakpointConditionType ConditionType { get; set; }
        public int? ConditionInput1 { get; set; }
        public int? ConditionInput2 { get; set; }
    }

    [Serializable]
    public class DataBreakpointHitCountInfo
    {
        /// <summary>
        /// The style type comes from the debugger interop, so a saved config stores a value of that
        /// enum next to HitCount.
        /// </summary>
        public enum_BP_PASSCOUNT_STYLE HitCountType { get; set; }
        public uint HitCount { get; set; }
    }

    [Serializable]
    public class DataBreakpointTriggerInfo
    {
        public bool IsEnabled { get; set; }
        public string Message { get; set; }
        public bool ContinueExecution { get; set; }
    }

    /// <summary>
    /// Arm and Uc3 are aliases: Generic is 0, ARM and Arm are 1, UC3 and Uc3 are 2, then Mega is 3,
    /// XMega 4, SerialUpdi 5, Simulator 6 and CycleBreaking 7; parsing either spelling gives the
    /// same value.
    /// </summary>
    public enum DataBreakpointConfigType
    {
        Generic,
        ARM,
        Arm = ARM,
        UC3,
        Uc3 = UC3,
        Mega,
        XMega,
        SerialUpdi,
        Simulator,
        CycleBreaking
    }

    public enum DataBreakpointState
    {
        New,
        Pending,
        Bound,
        BoundWithMessage,
        Enabled,
        Inactive,
        Error
    }

    /// <summary>
    /// ReadOrWrite is 0, the value a new DataBreakpointConfig's AccessMode has until it is set.
    /// </summary>
    public enum DataBreakpointAccessMode
    {
        ReadOrWrite,
        WriteOnly
    }

    public enum DataBreakpointConditionType
    {
        /// <summary>
        /// Ignored is 0, the ConditionType of a new DataBreakpointCondition.
        /// </summary>
        Ignored,
        DataEqual,
        DataGreaterThan,
        DataLessThan,
        DataInRange
    }

    /// <summary>
    /// Each named size equals the byte count its name gives, with 0 for Default.
    /// </summary>
    public enum DataBreakpointAccessSize
    {
        Default = 0,
        Byte = 1,
        HalfWord = 2,
        Word = 4
    }

    /// <summary>
    /// One bit per byte, so masks combine: Byte0 | Byte2 is 5, and all four bytes give 15.
    /// </summary>
    [Flags]
    public enum MaskBytes
    {
        Byte0 = 1,
        Byte1 = 2,
        Byte2 = 4,
        Byte3 = 8
    }

    public class BreakpointsChangedEventArgs : EventArgs
    {
        public BreakpointsChangedEventArgs(IEnumerable<string> breakpointIds)
        {
            // Stores the sequence it is given without copying it, so a lazy query is evaluated
            // only when a handler enumerates it.
            BreakpointIds = breakpointIds;
        }

        public IEnumerable<string> BreakpointIds { get; private set; }
    }

    public class DataBreakpointBreakEventArgs : EventArgs
    {
        public DataBreakpointBreakEventArgs(IDataBreakpoint dataBreakpointInfo)
        {
            DataBreakpointInfo = dataBreakpointInfo;
        }

        public IDataBreakpoint DataBreakpointInfo { get; private set; }
    }

    public class DataBreakpointTriggerEventArgs : EventArgs
    {
        public DataBreakpointTriggerEventArgs(IDataBreakpoint dataBreakpointInfo, IDebugThread2 debugThread)
        {
            DataBreakpointInfo = dataBreakpointInfo;
            DebugThread = debugThread;
        }

        public IDataBreakpoint DataBreakpointInfo { get; private set; }
        public IDebugThread2 DebugThread { get; private set; }
    }
}
