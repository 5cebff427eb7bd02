/*
 * Abstracts building HTTP clients for a base address in three kinds, plain, entity and
 * convention-based entity, each with a string or a Uri overload.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;

namespace Eldalor.DevStore.Client
{
    internal interface IHttpClientFactory
    {
        HttpClient CreateClient(string baseAddress);
        HttpClient CreateClient(Uri baseAddress);
        HttpEntityClient CreateEntityClient(string baseAddress);
        HttpEntityClient CreateEntityClient(Uri baseAddress);
        HttpEntityConventionClient CreateEntityConventionClient(string baseAddress);
        HttpEntityConventionClient CreateEntityConventionClient(Uri baseAddress);
    }
}
