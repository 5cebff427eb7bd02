// TCF service contracts and the data they carry: memory, registers, breakpoints, run control, line numbers,
// expressions, symbols, stack trace and disassembly.
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Debugger.Interop;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services.RunControl;

namespace Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services
{
    public enum TypeClass
    {
        Unknown = 0,
        Cardinal = 1,
        Unsigned = Cardinal,
        Integer = 2,
        Int = Integer,
        Signed = Integer,
        Real = 3,
        Float = Real,
        Pointer = 4,
        Array = 5,
        Composite = 6,
        Enumeration = 7,
        Enum = Enumeration,
        Function = 8,
        Char = 9,
        TypeClassInteger = Integer,
        TypeClassReal = Real,
        TypeClassPointer = Pointer,
        TypeClassArray = Array,
        TypeClassStruct = Composite,
        TypeClassChar = Char,
        TypeClassStructPointer = 10
    }

    public enum DeviceSpecialOperation
    {
        DISABLE_DEBUGWIRE
    }

    /// <summary>
    /// The device of a target as the back end holds it.
    /// </summary>
    public interface IDeviceContext
    {
        string GetName();
        Dictionary<string, object> GetProperties();
        bool SpecialOperation(DeviceSpecialOperation operation, out IStatus status);
    }

    public class CodeLocation
    {
        public string File { get; set; }
        public string Function { get; set; }
        public int SLine { get; set; }
        public int SCol { get; set; }
        public int ELine { get; set; }
        public int ECol { get; set; }
        public ulong SAddr { get; set; }
        public ulong EAddr { get; set; }
    }

    public class StackTraceInfo
    {
        public string ID { get; set; }
        public ulong IP { get; set; }
        public ulong FP { get; set; }
        public ulong RP { get; set; }
        public string File { get; set; }
        public int Line { get; set; }
        public string Func { get; set; }
        public List<StackArgument> Args { get; set; }
    }

    /// <summary>
    /// An argument of a stack frame's function.
    /// </summary>
    public class StackArgument
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Type { get; set; }

        public string GetFormattedString(bool name, bool value, bool type)
        {
            var parts = new List<string>();
            if (type && Type != null)
                parts.Add(Type);
            if (name && Name != null)
                parts.Add(Name);
            string text = string.Join(" ", parts);
            if (value && Value != null)
                text = text.Length == 0 ? Value : text + " = " + Value;
            return text;
        }
    }

    public class ValueInfo
    {
        public int Class { get; set; }
        public string Type { get; set; }
        public string Val { get; set; }
        public byte[] Value { get; set; }

        public ulong GetValueAsUlong()
        {
            ulong result = 0;
            if (Value != null)
                for (int i = Value.Length - 1; i >= 0; i--)
                    result = (result << 8) | Value[i];
            else if (!string.IsNullOrEmpty(Val))
                result = Val.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? Convert.ToUInt64(Val.Substring(2), 16) : Convert.ToUInt64(Val);
            return result;
        }
    }

    public class SymbolInfo
    {
        public string Name { get; set; }
        public int Length { get; set; }
        public int Size { get; set; }
        public int TypeClass { get; set; }

        public bool HasGdbChildren()
        {
            return Length > 0;
        }

        public int GdbChildCount()
        {
            return Length;
        }
    }

    public class ExpressionInfo
    {
        public string ID { get; set; }
        public string Expression { get; set; }
        public string ExprPath { get; set; }
        public string FormatString { get; set; }
        public string Type { get; set; }
        public string Val { get; set; }
        public int Size { get; set; }
        public int Numchildren { get; set; }
        public bool CanAssign { get; set; }
        public bool Gdb { get; set; }

        public bool IsGdb()
        {
            return Gdb;
        }
    }

    public class MemoryError
    {
        public ulong addr;
        public ulong size;
        public string msg;
    }

    public interface IBreakpointData
    {
        Dictionary<string, object> GetProperties();
        ulong GetAddress();
        string GetFile();
        int GetLine();
        string GetFunction();
    }

    public class BreakpointData : IBreakpointData
    {
        private readonly Dictionary<string, object> properties;

        public BreakpointData(Dictionary<string, object> properties)
        {
            this.properties = properties;
        }

        public Dictionary<string, object> GetProperties()
        {
            return properties;
        }

        private object Property(string key)
        {
            object value;
            return properties.TryGetValue(key, out value) ? value : null;
        }

        public ulong GetAddress()
        {
            object value = Property("Location");
            ulong address;
            return value is string ? (ulong.TryParse((string)value, out address) ? address : 0) : Convert.ToUInt64(value ?? 0);
        }

        public string GetFile()
        {
            return Property("File") as string;
        }

        public int GetLine()
        {
            object value = Property("Line");
            return value == null ? -1 : Convert.ToInt32(value);
        }

        public string GetFunction()
        {
            return Property("Function") as string;
        }
    }

    public interface IBreakpoints
    {
        bool Add(IBreakpointData breakpoint);
        bool Add(IBreakpointData breakpoint, out IStatus status);
        bool Change(IBreakpointData breakpoint);
        bool Remove(List<string> ids);
        bool Remove(List<string> ids, out IStatus status);
        bool Enable(List<string> ids);
        bool Enable(List<string> ids, out IStatus status);
        bool Disable(List<string> ids);
        bool Disable(List<string> ids, out IStatus status);
        IBreakpointData GetProperties(string id);
        string GetError(string id);
    }

    public class AvrDisassemblyData
    {
        public ulong Address { get; set; }
        public string Bytes { get; set; }
        public string File { get; set; }
        public int Line { get; set; }
        public string Opcode { get; set; }

        /// <summary>
        /// The line as the debugger's disassembly window takes it; the file is carried on from the line before
        /// when the back end gives none.
        /// </summary>
        public DisassemblyData GetMicrosoftDisassemblyFields(string lastFile, string architecture)
        {
            string file = string.IsNullOrEmpty(File) ? lastFile : File;
            return new DisassemblyData
            {
                dwFields = enum_DISASSEMBLY_STREAM_FIELDS.DSF_ADDRESS | enum_DISASSEMBLY_STREAM_FIELDS.DSF_CODEBYTES
                    | enum_DISASSEMBLY_STREAM_FIELDS.DSF_OPCODE | enum_DISASSEMBLY_STREAM_FIELDS.DSF_CODELOCATIONID,
                bstrAddress = (architecture != null && architecture.StartsWith("AVR8", StringComparison.OrdinalIgnoreCase) ? Address.ToString("X4") : Address.ToString("X8")),
                uCodeLocationId = Address,
                bstrCodeBytes = Bytes,
                bstrOpcode = Opcode,
                bstrDocumentUrl = file,
                dwByteOffset = 0
            };
        }
    }

    public interface IRegistersContext
    {
        string GetName();
        int GetSize();
    }

    public interface IRegistersListener
    {
        void ContextAdded(List<IRegistersContext> contexts);
        void ContextChanged(List<IRegistersContext> contexts);
        void ContextRemoved(List<string> contextIds);
        void RegisterChanged(string contextId);
    }

    public interface IMemoryListener
    {
        void OnMemoryChanged(string contextId);
    }

    public interface IMemory
    {
        void AddListener(IMemoryListener listener);
        void RemoveListener(IMemoryListener listener);
        byte[] GetMemory(string memType, ulong address, int wordSize, int count, int mode, out MemoryError[] errors);
        List<MemoryError> SetMemory(string memType, ulong address, int wordSize, int count, int mode, byte[] data, out IStatus status);
    }

    public interface ILineNumbers
    {
        bool MapAddressToSourceCode(string contextId, ulong startAddress, ulong endAddress, out List<CodeLocation> locations);
        bool MapSourceCodeToAddresses(string contextId, string file, int line, int column, out List<CodeLocation> locations);
    }

    /// <summary>
    /// Expression helpers on the current debug target.
    /// </summary>
    public static class ExpressionUtils
    {
        private static DebugTarget Current
        {
            get
            {
                var service = ATServiceProvider.GetService<STargetService, ITargetService>();
                return service == null ? null : service.GetCurrentTarget();
            }
        }

        public static ulong Evaluate(string expression)
        {
            DebugTarget target = Current;
            return target == null ? 0 : target.CalcNumericExpression(null, expression, 0);
        }

        public static SymbolInfo GetSymbolInfo(string expression, out bool isAddress)
        {
            isAddress = expression != null && expression.TrimStart().StartsWith("0x", StringComparison.OrdinalIgnoreCase);
            DebugTarget target = Current;
            return target == null || isAddress ? null : target.GetSymbolInfo(expression);
        }

        public static bool GetDatatypeofSymbol(string expression, out string dataType)
        {
            bool isAddress;
            SymbolInfo info = GetSymbolInfo(expression, out isAddress);
            dataType = info == null ? null : info.Name;
            return info != null;
        }

        public static bool IsThisLocalVariable(string expression, out bool multiLocation)
        {
            multiLocation = false;
            DebugTarget target = Current;
            if (target == null || string.IsNullOrEmpty(expression))
                return false;
            // An expression that does not resolve in the process scope lives in a frame.
            return target.ExpressionsProxy.Create(target.ProcessesContextid, expression) == null;
        }
    }
}

namespace Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services.RunControl
{
    public interface IRunControlContext
    {
        string ID { get; }
        Dictionary<string, object> GetProperties();
    }

    public interface IRunControlListener
    {
        void ContextAdded(List<IRunControlContext> contexts);
        void ContextChanged(List<IRunControlContext> contexts);
        void ContextRemoved(List<object> contextIds);
        void ContextSuspended(string context, ulong pc, string reason, Dictionary<string, object> parms);
        void ContextResumed(string context);
        void ContainerSuspended(string context, string pc, string reason, Dictionary<string, object> parms, List<string> suspendedIds);
        void ContainerResumed(List<string> contextIds);
        void ContextException(string context, string msg);
    }
}

namespace Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services.Breakpoints
{
    internal static class NamespaceMarker
    {
    }
}

namespace Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Events
{
    internal static class NamespaceMarker
    {
    }
}

namespace Teltarex.VsIde.AvrStudio.Services.TargetService.DebugTool
{
    internal static class NamespaceMarker
    {
    }
}
