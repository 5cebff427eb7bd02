/*
 * Provides the array-backed enumerators the debugger interfaces hand out, plus a base debug event
 * class. DebugEnum keeps a read position over a fixed array. Next copies items out and advances
 * it, Skip advances without copying, and Reset rewinds to the start. Each typed subclass binds the
 * element and interface types. Most also add a Next with a ref count so the method matches its
 * interface signature. DebugEvent stores the engine, process, program, thread, event IID and
 * attributes, and hands them to the callback when sent.
 */
using System.Diagnostics;
using Microsoft.VisualStudio.Debugger.Interop;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
	internal class DebugEnum<T, I> where I : class
	{
		private readonly T[] m_data;
		private uint m_position;

		public DebugEnum(T[] data)
		{
			m_data = data;
			m_position = 0;
		}

		/// <summary>
		/// Cloning is not supported, so callers get E_NOTIMPL and a null enumerator.
		/// </summary>
		public int Clone(out I ppEnum)
		{
			ppEnum = null;
			return VSConstants.E_NOTIMPL;
		}

		public int GetCount(out uint pcelt)
		{
			Debug.Assert(m_data.Length >= 0);
			pcelt = (uint)m_data.Length;
			return VSConstants.S_OK;
		}

		public int Next(uint celt, T[] rgelt, out uint celtFetched)
		{
			return Move(celt, rgelt, out celtFetched);
		}

		/// <summary>
		/// Locks on the instance like Move, so rewinding cannot interleave with a fetch.
		/// </summary>
		public int Reset()
		{
			lock (this)
			{
				m_position = 0;
				return VSConstants.S_OK;
			}
		}

		/// <summary>
		/// Passing a null buffer makes Move advance the position without copying anything.
		/// </summary>
		public int Skip(uint celt)
		{
			uint celtFetched;
			return Move(celt, null, out celtFetched);
		}

		/// <summary>
		/// Fetches at most the remaining items and advances by what it fetched. It returns S_FALSE
		/// when fewer than celt were left. For example, with 5 items at position 3, a request for 4
		/// yields 2 items, S_FALSE and position 5, and a later call yields 0.
		/// </summary>
		private int Move(uint celt, T[] rgelt, out uint celtFetched)
		{
			lock (this)
			{
				int hr = VSConstants.S_OK;
				// The count starts as the number of items remaining and is lowered to celt when
				// fewer are asked for.
				celtFetched = (uint)m_data.Length - m_position;
				if (celt > celtFetched)
				{
					hr = VSConstants.S_FALSE;
				}
				else if (celt < celtFetched)
				{
					celtFetched = celt;
				}

				if (rgelt != null)
				{
					// rgelt must hold at least celtFetched elements.
					for (int i = 0; i < celtFetched; i++)
					{
						rgelt[i] = m_data[m_position + i];
					}
				}
				m_position += celtFetched;
				return hr;
			}
		}
	}

	internal class DebugPortEnum : DebugEnum<IDebugPort2, IEnumDebugPorts2>, IEnumDebugPorts2
	{
		public DebugPortEnum(IDebugPort2[] data)
			: base(data)
		{
		}

		/// <summary>
		/// The interface declares the count as ref, so this overload forwards to the base Next,
		/// which assigns it as out.
		/// </summary>
		public int Next(uint celt, IDebugPort2[] rgelt, ref uint celtFetched)
		{
			return base.Next(celt, rgelt, out celtFetched);
		}
	}

	internal class DebugProgramEnum : DebugEnum<IDebugProgram2, IEnumDebugPrograms2>, IEnumDebugPrograms2
	{
		public DebugProgramEnum(IDebugProgram2[] data)
			: base(data)
		{
		}

		public int Next(uint celt, IDebugProgram2[] rgelt, ref uint celtFetched)
		{
			return base.Next(celt, rgelt, out celtFetched);
		}
	}

	internal class DebugProcessEnum : DebugEnum<IDebugProcess2, IEnumDebugProcesses2>, IEnumDebugProcesses2
	{
		public DebugProcessEnum(IDebugProcess2[] data)
			: base(data)
		{
		}

		public int Next(uint celt, IDebugProcess2[] rgelt, ref uint celtFetched)
		{
			return base.Next(celt, rgelt, out celtFetched);
		}
	}

	internal class DebugFrameInfoEnum : DebugEnum<FRAMEINFO, IEnumDebugFrameInfo2>, IEnumDebugFrameInfo2
	{
		public DebugFrameInfoEnum(FRAMEINFO[] data)
			: base(data)
		{
		}

		public int Next(uint celt, FRAMEINFO[] rgelt, ref uint celtFetched)
		{
			return base.Next(celt, rgelt, out celtFetched);
		}
	}

	/// <summary>
	/// This class and DebugPropertyInfoEnumDirect have no Next of their own, so their interface is
	/// served by the inherited Next.
	/// </summary>
	internal class DebugPropertyInfoEnum : DebugEnum<DEBUG_PROPERTY_INFO, IEnumDebugPropertyInfo2>, IEnumDebugPropertyInfo2
	{
		public DebugPropertyInfoEnum(DEBUG_PROPERTY_INFO[] data)
			: base(data)
		{
		}
	}

	internal class DebugThreadEnum : DebugEnum<IDebugThread2, IEnumDebugThreads2>, IEnumDebugThreads2
	{
		public DebugThreadEnum(IDebugThread2[] threads)
			: base(threads)
		{
		}

		public int Next(uint celt, IDebugThread2[] rgelt, ref uint celtFetched)
		{
			return base.Next(celt, rgelt, out celtFetched);
		}
	}

	internal class DebugCodePathEnum : DebugEnum<CODE_PATH, IEnumCodePaths2>, IEnumCodePaths2
	{
		public DebugCodePathEnum(CODE_PATH[] paths)
			: base(paths)
		{
		}

		public int Next(uint celt, CODE_PATH[] rgelt, ref uint celtFetched)
		{
			return base.Next(celt, rgelt, out celtFetched);
		}
	}

	internal class DebugModuleEnum : DebugEnum<IDebugModule2, IEnumDebugModules2>, IEnumDebugModules2
	{
		public DebugModuleEnum(IDebugModule2[] modules)
			: base(modules)
		{
		}

		public int Next(uint celt, IDebugModule2[] rgelt, ref uint celtFetched)
		{
			return base.Next(celt, rgelt, out celtFetched);
		}
	}

	/// <summary>
	/// DebugPropertyInfo enumerator used when we already have an array of DEBUG_PROPERTY_INFO structures.
	/// </summary>
	internal class DebugPropertyInfoEnumDirect : DebugEnum<DEBUG_PROPERTY_INFO, IEnumDebugPropertyInfo2>, IEnumDebugPropertyInfo2
	{
		public DebugPropertyInfoEnumDirect(DEBUG_PROPERTY_INFO[] properties)
			: base(properties)
		{
		}
	}

	internal class DebugCodeContextEnum : DebugEnum<IDebugCodeContext2, IEnumDebugCodeContexts2>, IEnumDebugCodeContexts2
	{
		public DebugCodeContextEnum(IDebugCodeContext2[] codeContexts)
			: base(codeContexts)
		{
		}

		public int Next(uint celt, IDebugCodeContext2[] rgelt, ref uint celtFetched)
		{
			return base.Next(celt, rgelt, out celtFetched);
		}
	}

	internal class DebugBoundBreakpointsEnum : DebugEnum<IDebugBoundBreakpoint2, IEnumDebugBoundBreakpoints2>, IEnumDebugBoundBreakpoints2
	{
		public DebugBoundBreakpointsEnum(IDebugBoundBreakpoint2[] breakpoints)
			: base(breakpoints)
		{
		}

		public int Next(uint celt, IDebugBoundBreakpoint2[] rgelt, ref uint celtFetched)
		{
			return base.Next(celt, rgelt, out celtFetched);
		}
	}

	internal class DebugErrorBreakpointsEnum : DebugEnum<IDebugErrorBreakpoint2, IEnumDebugErrorBreakpoints2>, IEnumDebugErrorBreakpoints2
	{
		public DebugErrorBreakpointsEnum(IDebugErrorBreakpoint2[] breakpoints)
			: base(breakpoints)
		{
		}

		public int Next(uint celt, IDebugErrorBreakpoint2[] rgelt, ref uint celtFetched)
		{
			return base.Next(celt, rgelt, out celtFetched);
		}
	}

	/// <summary>
	/// This class represents a debug event that is passed on to consumers of this debugger,
	/// when different operations inside the debugger occur, f.x. hit bp, module loaded.
	/// </summary>
	public class DebugEvent : IDebugEvent2
	{
		private readonly IDebugEngine2 m_engine;
		private readonly IDebugProcess2 m_process;
		private readonly IDebugProgram2 m_program;
		private readonly IDebugThread2 m_thread;
		/// <summary>
		/// Not readonly because Send passes it by ref to the callback.
		/// </summary>
		private System.Guid m_guid; // Event interface ID
		private readonly enum_EVENTATTRIBUTES m_attributes;

		/// <summary>
		/// The constructor is protected, so events are created through derived event classes that
		/// supply the IID and attributes.
		/// </summary>
		protected DebugEvent(IDebugEngine2 engine, IDebugProcess2 process, IDebugProgram2 program, IDebugThread2 thread, System.Guid guid, enum_EVENTATTRIBUTES attributes)
		{
			m_engine = engine;
			m_process = process;
			m_program = program;
			m_thread = thread;
			m_guid = guid;
			m_attributes = attributes;
		}

		public int Send(IDebugEventCallback2 callback)
		{
			// The event passes itself to the callback together with its stored engine, process,
			// program and thread; the callback's return value is ignored and S_OK is always
			// returned.
			callback.Event(m_engine, m_process, m_program, m_thread, this, ref m_guid, (uint)m_attributes);
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Return the IID of the interface that this event represents.
		/// </summary>
		public System.Guid GetIID()
		{
			return m_guid;
		}

		#region IDebugEvent2 Members

		int IDebugEvent2.GetAttributes(out uint pdwAttrib)
		{
			Trace.WriteLine("IDebugEvent2.GetAttributes()");
			// The same attributes given to the callback in Send are reported here.
			pdwAttrib = (uint)m_attributes;
			return VSConstants.S_OK;
		}

		#endregion IDebugEvent2 Members

		protected IDebugEngine2 GetEngine()
		{
			return m_engine;
		}
	}
}
