/*
 * Tracks whether the Visual Studio debugger is stopped at a break and, only while it is, reads and
 * writes single device registers for the IO view. The debugger mode handlers set IsDebugBreak,
 * whose setter raises DebugModeChanged on every assignment. RefreshRegister reads a register's
 * bytes from target memory through the target service and assembles them into
 * RegisterInstance.Value by the address space's byte order. SetRegister instead builds a C-style
 * pointer assignment from CreateSetExpression and has the debugger execute it. It reports each
 * failure as a status with code 24000 rather than throwing.
 */
using System;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Debugging.IoView.Core;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Teltarex.VsIde.AvrStudio.Services.TargetService.ITDExtensions;
using EnvDTE;
using ObvaFen.Utilities;
using ObvaFen.Utilities.Shell;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Core;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;
using STargetService = ObvaFen.Services.STargetService;
namespace Teltarex.VsIde.AvrStudio.Debugging.IoView
{
    internal partial class IoController
    {
        #region Members
        
        /// <summary>
        /// Debugger event source; the three handlers below match its design, run and break mode
        /// event signatures.
        /// </summary>
        private DebuggerEvents m_debuggerEvents;
        private bool m_isDebugBreak;
        private IServiceProvider m_serviceProvider;
        /// <summary>
        /// A public delegate field rather than an event: any caller may invoke it, and assigning it
        /// with = instead of += drops every earlier subscriber.
        /// </summary>
        public DebugModeChangedDelegate DebugModeChanged;

	    #endregion // Members

        #region Properties

        internal IoView View
        {
            get;
            set;
        }
        internal IoModel Model
        {
            get;
            set;
        }

        /// <summary>
        /// Both register methods check this flag first, so outside break mode a refresh or a write
        /// does nothing.
        /// </summary>
        internal bool IsDebugBreak
        {
            get
            {
                return m_isDebugBreak;
            }
            set
            {
                // The flag is stored before the notification, so DebugModeChanged handlers already
                // see the new value; the notification fires even when the value does not change.
                m_isDebugBreak = value;
                OnDebugModeChanged();
            }
        }

        #endregion // Properties

        #region Event-Handler

        /// <summary>
        /// The Delegate for the Debug-Mode-Changed-Event.
        /// </summary>
        public delegate void DebugModeChangedDelegate();

        /// <summary>
        /// This fires the Debug-Mode-Changed-Event.
        /// </summary>
        internal void OnDebugModeChanged()
        {
            if (DebugModeChanged != null)
            {
                DebugModeChanged();
            }
        }
        #endregion // Event-Handler

        #region Event-Methods

        /// <summary>
        /// Design mode and run mode both clear the flag, so register access stops whenever the
        /// debugger is not in break mode.
        /// </summary>
        private void m_debuggerEvents_OnEnterDesignMode(dbgEventReason Reason)
        {
            IsDebugBreak = false;
        }

        private void m_debuggerEvents_OnEnterRunMode(dbgEventReason Reason)
        {
            IsDebugBreak = false;
        }

        /// <summary>
        /// Only break mode sets the flag; ExecutionAction is left untouched, so the debugger's
        /// chosen action stands.
        /// </summary>
        private void m_debuggerEvents_OnEnterBreakMode(dbgEventReason Reason, ref dbgExecutionAction ExecutionAction)
        {
            IsDebugBreak = true;
        }

        #endregion // Event-Methods

	    #region Methods (1)

		/// <summary>
		/// Refreshes the given Register.
		/// </summary>
		/// <param name="reg">Register to refresh.</param>
		internal void RefreshRegister(RegisterInstance reg)
		{
            if (IsDebugBreak)
            {
                // Write-only registers are never read; the view shows 0 for them.
                if (reg.Register.ReadWrite == global::ObvaFen.Services.Device.EnumReadWrite.WRITEONLY)
                {
                    reg.Value = 0;
                    return;
                }
                // Addresses not above zero are read from address 0.
                ulong regAddress = reg.Address > 0 ? (ulong)reg.Address : 0;
                ITargetService targetService = ATServiceProvider.GetService<STargetService, ITargetService>();
                // The address space is named by its Name, then its Id, and is "base" when the
                // register has none.
                string addressSpace = reg.AddressSpace != null ? reg.AddressSpace.Name ?? reg.AddressSpace.Id : "base";
                MemoryError[] errors;
                var target = targetService.GetCurrentTarget();
                // With no current target the method returns and the register keeps its previous
                // value.
                if (target == null)
                {
                    return;
                }
                string memType = target.GetMemType(addressSpace);
                // An address space the target does not map to a memory type is reported as an
                // error status instead of being read.
                if( string.IsNullOrEmpty(memType))
                {
                    ATServiceProvider.StatusService.ReportStatus(new Status(24000, StatusSeverity.ERROR, "The requested memory type (" + addressSpace + ") was not found."));
                    return;
                }
                // Reads reg.Size bytes at the register address from that memory type; the errors
                // array is not consulted, only whether any data came back.
                var data = target.Memory.GetMemory(memType, regAddress, 1, (int)reg.Size,
                                                   0, out errors);
                // A null or empty result leaves reg.Value unchanged.
                if (data != null && data.Length > 0)
                {
                    uint value = 0;
                    for(int i=0; i<data.Length; i++)
                    {
                        // Example for bytes {0x34, 0x12}: little endian gives 0x1234, big endian
                        // gives 0x3412. With no address space the fallback reads as little endian.
                        if (reg.AddressSpace == null || reg.AddressSpace.IsLittleEndian)
                        {
                            value |= ((uint) data[i]) <<(i*8);
                        }
                        else
                        {
                            value |= ((uint) data[data.Length-1-i]) <<(i*8);
                        }
                    }
                    reg.Value = value;
                }
            }
		}

        /// <summary>
        /// Sets a Register within the device.
        /// </summary>
        /// <param name="reg">The Register to set.</param>
        /// <param name="value">The value for the register.</param>
        internal void SetRegister(RegisterInstance reg, uint value)
        {
            if (IsDebugBreak)
            {
                var target = ATServiceProvider.GetService<STargetService, ITargetService>().GetCurrentTarget();
                // On non-simulator tools read-only registers are skipped silently; the simulator
                // is still asked to write them.
                if(!target.KnownTool.IsSimulator() && reg.Register.ReadWrite == global::ObvaFen.Services.Device.EnumReadWrite.READONLY)
                {
                    return;
                }
                // Unlike RefreshRegister, a write needs an explicit address space; there is no
                // "base" fallback.
                if (reg.AddressSpace == null)
                {
                    ATServiceProvider.StatusService.ReportStatus(new Status(24000, StatusSeverity.ERROR, "The selected register (" + reg.Name + ") has no AddressSpace."));
                    return;
                }
                MemoryError[] errors;
                UInt64 regAddress = reg.Address;
                byte[] valueBytes = BitConverter.GetBytes(value);
                // The buffer length, Size times whole bytes per Bits, selects the expression
                // width: Size 1 with Bits 8 gives 1 byte and unsigned char, Size 2 with Bits 8
                // gives 2 bytes and unsigned short.
                byte[] buf = new byte[reg.Size * (reg.Bits/8)];

                int length = Math.Min(buf.Length, valueBytes.Length);
                for(int i=0; i< length; ++i)
                {
                    if (reg.AddressSpace.IsLittleEndian && BitConverter.IsLittleEndian)
                    {
                        buf[i] = valueBytes[i];
                    }
                    else
                    {
                        buf[i] = valueBytes[length - i - 1];
                    }
                }
                string addressSpace = reg.AddressSpace.Name ?? reg.AddressSpace.Id;
                string memType = target.GetMemType(addressSpace);
                if (string.IsNullOrEmpty(memType))
                {
                    ATServiceProvider.StatusService.ReportStatus(new Status(24000, StatusSeverity.ERROR, "The requested memory type (" + addressSpace + ") was not found."));
                    return;
                }
                var dte = ShellServices.DTE();
                if (dte == null)
                {
                    ATServiceProvider.StatusService.ReportStatus(new Status(24000, StatusSeverity.WARNING, "Could not get automation object."));
                    return;
                }
                string statement;
                try
                {
                    // Fills {0} with the address and {1} with the value, both in decimal; for
                    // example address 0x25, value 255 and a 1-byte buffer give *((unsigned char*)
                    // 37)=255.
                    statement = string.Format(CreateSetExpression(target.Device.Architecture, buf.Length), regAddress, value);
                }
                catch (Exception)
                {
                    ATServiceProvider.StatusService.ReportStatus(new Status(24000, StatusSeverity.WARNING, "Could not create expression for register (" + reg.Name + ")."));
                    return;
                }
                if (!string.IsNullOrEmpty(statement))
                {
                    try
                    {
                        // Runs the statement in the debugger as an expression with a 1000
                        // millisecond timeout; the new value is not read back here.
                        dte.Debugger.ExecuteStatement(statement, 1000, true);
                    }                    
                    catch(Exception)
                    {
                        ATServiceProvider.StatusService.ReportStatus(new Status(24000, StatusSeverity.WARNING, "Could not evaluate expression."));
                    }
                }
            }
        }
        /// <summary>
        /// Only sizes 1, 2 and 4 are handled; any other size throws, and SetRegister reports
        /// that exception as a status. The arch argument is not used.
        /// </summary>
        private string CreateSetExpression(string arch, int size)
        {
            switch(size)
            {
                case 1:
                    return "*((unsigned char*) {0})={1}";
                case 2:
                    return "*((unsigned short*) {0})={1}";
                case 4:
                    return "*((unsigned long*) {0})={1}";
                default:
                    throw new Exception("invalid register size");
            }
        }
	    #endregion // Methods
    }
}
