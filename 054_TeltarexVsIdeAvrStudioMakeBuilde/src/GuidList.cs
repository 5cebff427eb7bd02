/*
 * Holds the fixed GUID strings that identify the make builder package, its command set and its
 * options page.
 */
using System;

namespace Teltarex.VsIde.AvrStudio.MakeBuilderService
{
    static class GuidList
    {
		public const string GuidMakeFileBuilderOptionsPage = "2C4318A5-C6B5-4F7D-B6AC-62DB534F489B";
        public const string GuidMakeBuilderServicePkgString = "eb598f76-1980-4853-9330-6e5f32d72a28";
        public const string GuidMakeBuilderServiceCmdSetString = "9f06cc96-f0cf-4fe0-be0d-36a34add4938";

        /// <summary>
        /// Parsed once into a Guid for code that needs the object form rather than the string.
        /// </summary>
        public static readonly Guid GuidMakeBuilderServiceCmdSet = new Guid(GuidMakeBuilderServiceCmdSetString);
    }
}
