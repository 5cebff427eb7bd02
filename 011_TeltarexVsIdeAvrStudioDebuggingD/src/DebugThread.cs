/*
 * Implements a debugger thread for one program attached to a target through its process and port.
 * The IDE queries it for a name, an id and properties, and for stack frames. GetCurrentFrames asks
 * the target for its current stacks and turns each entry into a FRAMEINFO holding a DebugFrame.
 * The display fields are filled according to the requested flag mask. Several methods reach the
 * target through m_program.Process.Port.Target, so those links must be set before properties or
 * frames are requested. SetNextStatement moves the PC by evaluating an assignment expression on
 * the target and then drops the target's caches.
 */
using System;
using System.Linq;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using Microsoft.VisualStudio.Debugger.Interop;
using static Teltarex.VsIde.AvrStudio.Debugging.DebugEngine.Resources;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;
using System.Security.Principal;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
	public class DebugThread : IDebugThread2
	{
		/// <summary>
		/// Owning program; it supplies the engine and, through Process.Port, the debug target.
		/// </summary>
		public readonly DebugProgram m_program;

		private readonly uint m_id;
		private string m_name;
		private ulong m_pc;

		/// <summary>
		/// The id reported by GetThreadId comes from the per-instance counter, so threads are
		/// numbered 0, 1, 2 in order of construction.
		/// </summary>
		public DebugThread(DebugProgram program, string name, uint id)
		{
			instanceNo = debugInstanceNo++;
			Trace.WriteLine("**DebugThread" + instanceNo + ".DebugThread()");
			m_program = program;
			m_name = name;
			m_id = (uint)instanceNo;
			m_pc = 0;
		}
		~DebugThread()
		{
			Trace.WriteLine("**DebugThread" + instanceNo + ".~DebugThread()");
		}

		#region contruction helpers

		/// <summary>
		/// The PC stored here is only reported as TPF_LOCATION text; frames are built from the
		/// target's stacks instead.
		/// </summary>
		public void SetPc(ulong pc)
		{
			m_pc = pc;
		}

		#endregion construction helpers

		public DebugEngine GetDebugEngine()
		{
			return m_program.DebugEngine;
		}

		/// <summary>
		/// Returns null when any link in the program, process and port chain is missing, so callers
		/// must check the result.
		/// </summary>
		public Services.TargetService.DebugTarget GetTargetObject()
		{
			if (m_program != null && m_program.Process != null && m_program.Process.Port != null)
			{
				return m_program.Process.Port.Target;
			}
			return null;
		}

		public ulong GetPc()
		{
			return m_pc;
		}
		#region IDebugThread2 Members

		/// <summary>
		/// Shared across all instances and incremented in each constructor to number threads for
		/// tracing and ids.
		/// </summary>
		static int debugInstanceNo = 0;
		public int instanceNo = 0;

		public int CanSetNextStatement(IDebugStackFrame2 pStackFrame, IDebugCodeContext2 pCodeContext)
		{
			Trace.WriteLine("**DebugThread" + instanceNo + ".CanSetNextStatement()");
			return VSConstants.S_OK;
		}

		public int EnumFrameInfo(enum_FRAMEINFO_FLAGS dwFieldSpec, uint nRadix, out IEnumDebugFrameInfo2 ppEnum)
		{
			Trace.WriteLine("**DebugThread" + instanceNo + ".EnumFrameInfo()");
			// The frames are built immediately, so the enumerator returns a snapshot taken at the
			// time of the call.
			var frames = GetCurrentFrames(this, dwFieldSpec);
			ppEnum = new DebugFrameInfoEnum(frames);
			return VSConstants.S_OK;
		}

		public int GetLogicalThread(IDebugStackFrame2 pStackFrame, out IDebugLogicalThread2 ppLogicalThread)
		{
			Trace.WriteLine("**DebugThread" + instanceNo + ".GetLogicalThread()- NOT IMPLEMENTED");
			ppLogicalThread = null;
			return VSConstants.E_NOTIMPL;
		}

		public int GetName(out string pbstrName)
		{
			Trace.WriteLine("**DebugThread" + instanceNo + ".GetName()");
			pbstrName = m_name;
			return VSConstants.S_OK;
		}

		public int GetProgram(out IDebugProgram2 ppProgram)
		{
			Trace.WriteLine("**DebugThread" + instanceNo + ".GetProgram()");
			ppProgram = m_program;
			return VSConstants.S_OK;
		}

		public int GetThreadId(out uint pdwThreadId)
		{
			Trace.WriteLine("**DebugThread" + instanceNo + ".GetThreadId()");
			pdwThreadId = m_id;
			return VSConstants.S_OK;
		}

		public int GetThreadProperties(enum_THREADPROPERTY_FIELDS dwFields, THREADPROPERTIES[] ptp)
		{
			// Only fields whose flag is requested are filled, but dwFields is copied from the
			// request as it stands.
			THREADPROPERTIES properties = new THREADPROPERTIES();
			// Thread ID
			if (dwFields.HasFlag(enum_THREADPROPERTY_FIELDS.TPF_ID))
			{
				properties.dwThreadId = m_id;
			}
			// Suspend Count
			if (dwFields.HasFlag(enum_THREADPROPERTY_FIELDS.TPF_SUSPENDCOUNT))
			{
				properties.dwSuspendCount = 0;
			}
			// Thread State
			if (dwFields.HasFlag(enum_THREADPROPERTY_FIELDS.TPF_STATE))
			{
				// The state is read live from the target, so this dereferences Process.Port.Target
				// and needs the whole chain to be set.
				properties.dwThreadState = (uint)(m_program.Process.Port.Target.targetIsStopped ? enum_THREADSTATE.THREADSTATE_STOPPED : enum_THREADSTATE.THREADSTATE_RUNNING);
			}
			// Priority Name
			if (dwFields.HasFlag(enum_THREADPROPERTY_FIELDS.TPF_PRIORITY))
			{
				properties.bstrPriority = "Normal";
			}
			// Thread Name
			if (dwFields.HasFlag(enum_THREADPROPERTY_FIELDS.TPF_NAME))
			{
				properties.bstrName = m_name;
			}
			// Current program location
			if (dwFields.HasFlag(enum_THREADPROPERTY_FIELDS.TPF_LOCATION))
			{
				// The PC is padded to eight hex digits, e.g. 0x1A2 becomes "0x000001A2".
				properties.bstrLocation = "0x" + string.Format("{0:X8}", m_pc);
			}
			properties.dwFields = dwFields;
			// Only the first element of the caller's array is written.
			ptp[0] = properties;
			return VSConstants.S_OK;
		}
		public int Resume(out uint pdwSuspendCount)
		{
			Trace.WriteLine("**DebugThread" + instanceNo + ".Resume()");
			pdwSuspendCount = 0;
			return VSConstants.S_OK;
		}

		public int SetNextStatement(IDebugStackFrame2 pStackFrame, IDebugCodeContext2 pCodeContext)
		{
			Trace.WriteLine("**DebugThread" + instanceNo + ".SetNextStatement()");
			// Null frame or context returns S_FALSE without touching the target.
			var cco = ((DebugCodeContext)pCodeContext);
			var fo = ((DebugFrame)pStackFrame);
			if (cco == null || fo == null)
			{
				return VSConstants.S_FALSE;
			}

			// The PC is set by evaluating "$pc=0x…" in the frame's context, e.g. address 0x1F4
			// yields "$pc=0x1F4".
			m_program.Process.Port.Target.CalcNumericExpression(fo.m_stackTraceInfo.ID, @"$pc=0x" + cco.GetAddress().ToString("X"), 0);

			Services.TargetService.DebugTarget target = GetTargetObject();
			if (target != null)
			{
				// The PC changed outside the normal run/stop flow, so cached target state is
				// discarded and read again.
				target.InvalidateCaches();
			}

			return VSConstants.S_OK;
		}

		public int SetThreadName(string pszName)
		{
			Trace.WriteLine("**DebugThread" + instanceNo + ".SetThreadName()");
			m_name = pszName;
			return VSConstants.S_OK;
		}

		public int Suspend(out uint pdwSuspendCount)
		{
			Trace.WriteLine("**DebugThread" + instanceNo + ".Suspend()- NOT IMPLEMENTED");
			pdwSuspendCount = 0;
			return VSConstants.E_NOTIMPL;
		}

		#endregion IDebugThread2 Members

		public FRAMEINFO[] GetCurrentFrames(DebugThread thread, enum_FRAMEINFO_FLAGS dwFieldSpec)
		{
			var target = GetTargetObject();
			var stacks = target.GetCurrentStacks();
			var frameinfos = new FRAMEINFO[stacks.Count];
			for (int i = 0; i < stacks.Count; i++)
			{
				// Valid-field bits are accumulated with |= below, so they start cleared for each
				// frame.
				frameinfos[i].m_dwValidFields = 0;
				if ((dwFieldSpec & enum_FRAMEINFO_FLAGS.FIF_DEBUGINFO) != 0)
				{
					frameinfos[i].m_fHasDebugInfo = 1;
					frameinfos[i].m_dwValidFields |= enum_FRAMEINFO_FLAGS.FIF_DEBUGINFO;
				}
				if ((dwFieldSpec & enum_FRAMEINFO_FLAGS.FIF_STALECODE) != 0)
				{
					frameinfos[i].m_fStaleCode = 0;
					frameinfos[i].m_dwValidFields |= enum_FRAMEINFO_FLAGS.FIF_STALECODE;
				}
				// Placeholder name kept when no function can be resolved.
				frameinfos[i].m_bstrFuncName = "no-debug-info";
				// A negative line marks an entry without line info. Its name is then looked up by
				// mapping the address range IP to IP+2 to source, and it stays "no-debug-info" if
				// nothing maps.
				bool connectionLost = ((stacks[i].Line) < 0);
				if (connectionLost)
				{
					List<CodeLocation> list;
					target.LineNumbersProxy.MapAddressToSourceCode(target.ProcessesContextid, stacks[i].IP, stacks[i].IP + 2, out list);
					if (list.Count > 0)
					{
						frameinfos[i].m_bstrFuncName = list[0].Function;
						frameinfos[i].m_dwValidFields |= enum_FRAMEINFO_FLAGS.FIF_FUNCNAME;
						if (dwFieldSpec.HasFlag(enum_FRAMEINFO_FLAGS.FIF_FUNCNAME_LINES))
						{
							frameinfos[i].m_bstrFuncName += " Line: " + (list[0]).ELine;
							frameinfos[i].m_dwValidFields |= enum_FRAMEINFO_FLAGS.FIF_FUNCNAME_LINES;
						}
					}
				}
				else
				{
					frameinfos[i].m_bstrFuncName = stacks[i].Func;
					frameinfos[i].m_dwValidFields |= enum_FRAMEINFO_FLAGS.FIF_FUNCNAME;
					if (stacks[i].Args != null && stacks[i].Args.Count > 0)
					{
						var bname = dwFieldSpec.HasFlag(enum_FRAMEINFO_FLAGS.FIF_FUNCNAME_ARGS_NAMES);
						var bvalue = dwFieldSpec.HasFlag(enum_FRAMEINFO_FLAGS.FIF_FUNCNAME_ARGS_VALUES);
						var btype = dwFieldSpec.HasFlag(enum_FRAMEINFO_FLAGS.FIF_FUNCNAME_ARGS_TYPES);

						if (dwFieldSpec.HasFlag(enum_FRAMEINFO_FLAGS.FIF_FUNCNAME_ARGS))
						{
							// Each argument is formatted with the same name, value and type
							// switches that are reported as valid below.
							frameinfos[i].m_bstrFuncName += " (" + string.Join(", ", stacks[i].Args.Select(x => x.GetFormattedString(bname, bvalue, btype))) + ")";
							if (bname)
							{
								frameinfos[i].m_dwValidFields |= enum_FRAMEINFO_FLAGS.FIF_ARGS_NAMES;
							}
							if (bvalue)
							{
								frameinfos[i].m_dwValidFields |= enum_FRAMEINFO_FLAGS.FIF_FUNCNAME_ARGS_VALUES;
							}
							if (btype)
							{
								frameinfos[i].m_dwValidFields |= enum_FRAMEINFO_FLAGS.FIF_FUNCNAME_ARGS_TYPES;
							}
						}
					}
					if (dwFieldSpec.HasFlag(enum_FRAMEINFO_FLAGS.FIF_FUNCNAME_LINES))
					{
						// Uses the line the target reported for this stack entry, not a mapped
						// one.
						frameinfos[i].m_bstrFuncName += " Line: " + (stacks[i].Line);
						frameinfos[i].m_dwValidFields |= enum_FRAMEINFO_FLAGS.FIF_FUNCNAME_LINES;
					}
				}
				if (dwFieldSpec.HasFlag(enum_FRAMEINFO_FLAGS.FIF_FUNCNAME_RETURNTYPE))
				{
					// The return type is always reported as "int", whatever the function.
					frameinfos[i].m_bstrReturnType = "int";
					frameinfos[i].m_dwValidFields |= enum_FRAMEINFO_FLAGS.FIF_FUNCNAME_RETURNTYPE;
				}
				if (dwFieldSpec.HasFlag(enum_FRAMEINFO_FLAGS.FIF_ARGS))
				{
					var bname = dwFieldSpec.HasFlag(enum_FRAMEINFO_FLAGS.FIF_ARGS_NAMES);
					var bvalue = dwFieldSpec.HasFlag(enum_FRAMEINFO_FLAGS.FIF_ARGS_VALUES);
					var btype = dwFieldSpec.HasFlag(enum_FRAMEINFO_FLAGS.FIF_ARGS_TYPES);

					if (connectionLost)
					{
						// For entries without line info, argument text is a fixed placeholder
						// rather than an attempted lookup.
						frameinfos[i].m_bstrArgs = "unknown arguments";
					}
					else
					{
						// A frame with line info but null Args gets an empty argument list.
						frameinfos[i].m_bstrArgs = stacks[i].Args == null ? string.Empty : string.Join(", ", stacks[i].Args.Select(x => x.GetFormattedString(bname, bvalue, btype)));
					}
					frameinfos[i].m_dwValidFields |= enum_FRAMEINFO_FLAGS.FIF_ARGS;
				}
				// Language is set on every frame, whether or not it was requested.
				frameinfos[i].m_bstrLanguage = "AVRGCC";
				frameinfos[i].m_dwValidFields |= enum_FRAMEINFO_FLAGS.FIF_FUNCNAME_LANGUAGE;
				if (dwFieldSpec.HasFlag(enum_FRAMEINFO_FLAGS.FIF_FUNCNAME_MODULE))
				{
					frameinfos[i].m_bstrModule = "main module";
					frameinfos[i].m_dwValidFields |= enum_FRAMEINFO_FLAGS.FIF_FUNCNAME_MODULE;
					if (target.ProcessContext != null)
					{
						string name = target.ProcessContext.getName();
						// The module prefix uses only the file name of the process name, and is
						// added last so it ends up in front of the name.
						frameinfos[i].m_bstrFuncName = Path.GetFileName(name) + "! " + frameinfos[i].m_bstrFuncName;
					}
				}
				if (dwFieldSpec.HasFlag(enum_FRAMEINFO_FLAGS.FIF_STACKRANGE))
				{
					frameinfos[i].m_addrMin = 0;
					// The upper bound is FP plus 4096 rounded down to a 64 KiB boundary, e.g. FP
					// 0x2F500 gives 0x30500 and then 0x30000.
					frameinfos[i].m_addrMax = (stacks[i].FP + 4096) & 0xFFFF0000;
					frameinfos[i].m_dwValidFields |= enum_FRAMEINFO_FLAGS.FIF_STACKRANGE;
				}
				// Each frame gets a new DebugFrame holding this thread, the filled FRAMEINFO and
				// its stack entry.
				frameinfos[i].m_pFrame = new DebugFrame(thread, frameinfos[i], stacks[i]);
				frameinfos[i].m_dwValidFields |= enum_FRAMEINFO_FLAGS.FIF_FRAME;
			}
			return frameinfos;
		}
	}
}
