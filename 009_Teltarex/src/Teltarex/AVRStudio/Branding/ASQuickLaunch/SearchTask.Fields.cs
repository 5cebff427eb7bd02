/*
 * Fields of the misc search task: a lookup table shared by every task and the provider that
 * created this one.
 */
using System.Collections.Generic;

namespace Teltarex.AVRStudio.Branding.ASQuickLaunch
{
    public partial class SearchTask
    {
        private static readonly Dictionary<string, string> lookupTable;
        private readonly SearchProvider provider;
    }
}
