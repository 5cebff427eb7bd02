/*
 * GUID strings used as attribute arguments: one for the package and one for each search provider.
 */
namespace Teltarex.AVRStudio.Branding.ASQuickLaunch
{
    /// <summary>
    /// Defines GUID List for ASQuickLaunchExtensions.
    /// </summary>
    static class GuidList
    {
        /// <summary>
        /// These must be constants, because attribute arguments need compile-time values.
        /// </summary>
        public const string guidASQuickLaunchPkgString = "F28555AB-9EA8-4BEF-8CA4-A9B72C86D61A";
        public const string guidASQuickLaunchSearchProvider = "D47A428B-8369-4AB1-93F2-C744E100A0D2";
        public const string guidHelpQuickLaunchSearchProvider = "589F9951-45B6-4673-B724-10731E2A8F50";
    }
}
