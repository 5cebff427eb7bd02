/*
 * Implements IProcessorAdapter over the target service. Connect looks up the service, Refresh
 * copies the current target's register contexts into a key-to-context cache, and the getters
 * answer from that cache. Until a Refresh has found a target, GetRegisterKeys is empty,
 * GetRegisterSize and GetRegisterValue throw ArgumentException, and IsWritable returns false.
 * Writes go through the cached context and then nudge the debugger so every listening window
 * refreshes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using ObvaFen.Services;
using ObvaFen.Utilities.Shell;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Internal.Services.Remote;
using Microsoft.VisualStudio.Shell;


namespace Teltarex.VsIde.AvrStudio.Debugging.ProcessorView
{
    public class ProcessorAdapter : IProcessorAdapter
    {
        private ITargetService m_targetservice = null;
        /// <summary>
        /// Reassigned as a whole on each successful Refresh, and null until the first one.
        /// </summary>
        private Dictionary<string, RegistersContext> m_registerContext;

        public ProcessorAdapter()
        {
        }

        public void Connect()
        {
            // Connect services
            ITargetService service = ATServiceProvider.GetService<STargetService, ITargetService>();
            m_targetservice = service;
        }

        public void Refresh()
        {
            // Without Connect or a current target, the previous cache is kept unchanged.
            if (null != m_targetservice)
            {
                var tgt = m_targetservice.GetCurrentTarget();
                if (null != tgt)
                {
                    m_registerContext = tgt.RefreshRegisters();
                }
            }
        }

        public string[] GetRegisterKeys()
        {
            if (null != m_registerContext)
                return m_registerContext.Keys.ToArray();
            return new string[0];
        }

        public uint GetRegisterSize(string key)
        {
            if (null != m_registerContext)
            {
                if (m_registerContext.ContainsKey(key))
                    return (uint)m_registerContext[key].GetSize();
            }

            // Reached for an unknown key or before any Refresh. RegisterListEntry.Update catches
            // this exception.
            throw new ArgumentException("Could not find key");
        }

        public ulong GetRegisterValue(string key)
        {
            if (null != m_registerContext)
            {
                if (m_registerContext.ContainsKey(key))
                    return m_registerContext[key].m_val;
            }

            throw new ArgumentException("Could not find key");

        }
        public bool SetRegisterValue(string key, ulong value)
        {
            var service = ShellServices.DTE();
            // Without a DTE, outside break mode, or for an unknown key or empty cache, the method
            // returns false and nothing is written.
            if (service != null)
            {
                var dte = ((EnvDTE.DTE)service);

                // Can only set value when we are debugging
                if (dte.Debugger.CurrentMode == EnvDTE.dbgDebugMode.dbgBreakMode)
                {
                    if (null != m_registerContext)
                    {
                        if (m_registerContext.ContainsKey(key))
                        {
                            // update shadow copy
                            bool result = m_registerContext[key].Set(value);

                            // Force update and message up the food chain
                            // Execute a null statement in the debugger. Since all the windows listen
                            // for stepping, they will be informed of state change this way
                            dte.Debugger.ExecuteStatement("1", -1 ,false);
                            return result;
                        }
                    }
                }
            }
            return false;
        }

        public bool IsWritable(string key)
        {
            if (null != m_registerContext)
            {
                // A register without a "Writeable" property counts as writable; otherwise its
                // IsWriteable() answer decides.
                if (m_registerContext.ContainsKey(key))
                    return (!m_registerContext[key].GetProperties().ContainsKey("Writeable") || m_registerContext[key].IsWriteable());
            }
            return false;
        }
    }
}
