/*
 * Holds one shared CommandID for the toolbox refresh command. It pairs a group GUID, kept in a
 * private nested class, with a fixed numeric command id.
 */
using System;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;

namespace Teltarex.VsIde.AvrStudio.Project.Management {
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	public static class CommonVsCommandIds {
		public static CommandID RefreshToolboxCommandId = new CommandID(VsCommandIdGuids.RefreshToolboxGroupId, 4137);
		private static class VsCommandIdGuids {
			private const string GuidRefreshToolboxGroupGuid = "C90DA239-5787-47f4-8477-14580555AD76";
			/// <summary>
			/// Parsed once, when the nested class is first used, from the constant string above.
			/// </summary>
			public static readonly Guid RefreshToolboxGroupId = new Guid(GuidRefreshToolboxGroupGuid);
		}
	}
}
