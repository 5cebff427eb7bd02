/*
 * Holds the package GUID and the command-set GUID as strings for use in attributes, plus the
 * command-set GUID parsed once into a Guid.
 */
using System;

namespace Teltarex.VsIde.AvrStudio.LanguageServices.Packages
{
	static class GuidList
	{
		public const string guidServiceProviderImplementationsPkgString = "c46aebcc-5778-40ac-bd83-628b5a4892c0";
		public const string guidServiceProviderImplementationsCmdSetString = "af4b31ff-f567-403a-8fbd-fd427f0ac527";
        public static readonly Guid guidServiceProviderImplementationsCmdSet = new Guid(guidServiceProviderImplementationsCmdSetString);
	};
}
