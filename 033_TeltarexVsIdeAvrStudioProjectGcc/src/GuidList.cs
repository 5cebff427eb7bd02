namespace Teltarex.VsIde.AvrStudio.Project.Gcc
{
	using System;

	static class GuidList
	{

		/// <summary>
		/// These strings are the values the Guid fields below are parsed from.
		/// </summary>
		public const string GuidCompileFileSetString = "4D8DA358-46F6-4B52-8FBE-C6ED81E1FF85";

		/// <summary>
		/// Must equal the GUID in AvrGccMenus.GuidAvrGccCmdSet that the command handlers compare
		/// against.
		/// </summary>
		public const string GuidAvrGccCmdSetString = "056316bf-31f9-4c1b-9c9f-91e6767b0eaf";

		// This guid must match that used in AvrGCCVSIntegration, specified in the application string table
		// and loaded from the resources at runtime, cf. SetResourceAssembly
		public const string GuidAvrGccFactoryString = "D1100916-62DA-4d80-A9B4-55A1E7CCEEB3";

		public const string GuidAvrGccPkgString = "dce6c7e3-ee26-4d79-826b-08594b9ad897";

        public const string guidCPPProjectFactoryString = "E66E83B9-2572-4076-B26E-6BE79FF3018A";

		public const string guidCProjectSystemFactoryString = "54F91283-7BC4-4236-8FF9-10F437C3AD48";

		public static readonly Guid GuidCompileFileCmdSet = new Guid(GuidCompileFileSetString);

		public static readonly Guid GuidAvrGccCmdSet = new Guid(GuidAvrGccCmdSetString);

        /// <summary>
        /// This guid must match that used in AvrGCCVSIntegration, specified in the application string table
        /// and loaded from the resources at runtime, cf. SetResourceAssembly
        /// </summary>
		public static readonly Guid GuidAvrGccFactory = new Guid(GuidAvrGccFactoryString);

		public static readonly Guid guidCPPProjectFactory = new Guid(guidCPPProjectFactoryString);

		public static readonly Guid guidCProjectFactory = new Guid(guidCProjectSystemFactoryString);
	};
}
