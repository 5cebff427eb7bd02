/*
 * Saves and restores data breakpoint configs in a Visual Studio options stream under a single key.
 * Write serializes the Config of every service breakpoint as one List with BinaryFormatter. Read
 * deserializes through a type-restricting binder and, when a list comes back, replaces all service
 * breakpoints with those configs. Both ignore other keys and return S_OK. Once the key matches,
 * they release the COM stream even when an exception propagates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Utils;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using IStream = Microsoft.VisualStudio.OLE.Interop.IStream;

namespace Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint
{
	internal static class DataBreakpointPersistance
	{
		public static string DataBreakpointKeyStr
		{
			get { return "DataBreakpoint"; }
		}

		public static int Read(IStream pOptionsStream, string pszKey, IDataBreakpointService dataBreakpointService)
		{
			if (pszKey == DataBreakpointKeyStr)
			{
				try
				{
					using (var sw = new StreamWrapper(pOptionsStream))
					{
						var bf = new BinaryFormatter();
						bf.Binder = new DataBreakpointConfigBinder();
						// Anything that is not a config list yields null, and the existing
						// breakpoints are left untouched.
						var bpList = bf.Deserialize(sw) as List<DataBreakpointConfig>;
						if (bpList != null)
						{
							// Clearing first makes the restored set replace the current one rather
							// than merge with it.
							dataBreakpointService.RemoveAll();
							foreach (DataBreakpointConfig bp in bpList)
							{
								dataBreakpointService.AddBreakpoint(bp);
							}
						}
					}
				}
				finally
				{
					// The stream is released here in every case, so the caller must not use it
					// afterwards.
					Marshal.ReleaseComObject(pOptionsStream);
				}
			}

			return VSConstants.S_OK;
		}

		public static int Write(IStream pOptionsStream, string pszKey, IDataBreakpointService dataBreakpointService)
		{
			if (pszKey == DataBreakpointKeyStr)
			{
				try
				{
					using (var sw = new StreamWrapper(pOptionsStream))
					{
						var bf = new BinaryFormatter();
						IEnumerable<IDataBreakpoint> dataBreakpoints = dataBreakpointService.DataBreakpoints;
						// When the service reports null, nothing is written to the stream.
						if (dataBreakpoints != null)
						{
							List<DataBreakpointConfig> breakpoints = dataBreakpoints.Select(dataBreakpoint => dataBreakpoint.Config).ToList();
							bf.Serialize(sw, breakpoints);
						}
					}
				}
				finally
				{
					Marshal.ReleaseComObject(pOptionsStream);
				}
			}

			return VSConstants.S_OK;
		}

		/// <summary>
		/// Resolves only types accepted by IsAllowed and throws SerializationException for any
		/// other. Accepted are types from the config's assembly, primitives, enums, string,
		/// decimal, DateTime, TimeSpan and Guid, arrays of these, and core-library generic
		/// collections or Nullable whose type arguments are themselves accepted, checked
		/// recursively. Example: List of DataBreakpointConfig passes, because List lives in
		/// System.Collections.Generic and its argument comes from the config's assembly.
		/// </summary>
		private sealed class DataBreakpointConfigBinder : SerializationBinder
		{
			public override Type BindToType(string assemblyName, string typeName)
			{
				Type type = Type.GetType(typeName + ", " + assemblyName);
				if (type == null || !IsAllowed(type))
					throw new SerializationException("Unexpected type in data breakpoint settings: " + typeName);
				return type;
			}

			private static bool IsAllowed(Type type)
			{
				if (type.IsArray)
					return IsAllowed(type.GetElementType());
				if (type.Assembly == typeof(DataBreakpointConfig).Assembly)
					return true;
				if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) ||
					type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid))
					return true;
				if (type.IsGenericType && type.Assembly == typeof(List<>).Assembly &&
					(type.Namespace == "System.Collections.Generic" || type.GetGenericTypeDefinition() == typeof(Nullable<>)))
					return type.GetGenericArguments().All(IsAllowed);
				return false;
			}
		}
	}
}
