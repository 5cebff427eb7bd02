/*
 * Serializes a value with the given Newtonsoft JsonSerializer into an in-memory StringWriter and
 * returns the JSON text.
 */
namespace Eldalor.DevStore.Client
{
    using System.IO;
    using Newtonsoft.Json;

    internal static class JsonSerializerExtensions
    {
        public static string SerializeEx<T>(this JsonSerializer serializer, T value)
        {
            var sb = new StringWriter();
            serializer.Serialize(sb, value);
            return sb.ToString();
        }
    }
}
