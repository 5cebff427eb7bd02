/*
 * Names the two serialization formats, JSON and BSON, that a caller can choose between.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using System.Net.Http;

namespace System.Net.Http
{
    internal enum JsonNetFormat
    {
        Json,
        Bson
    }
}
