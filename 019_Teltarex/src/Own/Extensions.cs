using System.Collections.Generic;

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
    internal static class DictionaryExtensions
    {
        /// <summary>
        /// The value under the key, or the given default when the key is absent.
        /// </summary>
        public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue)
        {
            TValue value;
            return dictionary.TryGetValue(key, out value) ? value : defaultValue;
        }
    }
}

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming.Service
{
    internal static class MemoryTypeExtensions
    {
        /// <summary>
        /// The device's segment type that holds the memory type of the programming pages.
        /// </summary>
        public static string GetValidMemorySegmentType(this string memoryType)
        {
            return Teltarex.VsIde.AvrStudio.Services.DeviceService.MemorySegmentUtils.GetValidMemorySegmentType(memoryType);
        }
    }
}
