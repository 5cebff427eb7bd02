/*
 * Reads and accepts licence agreements on the store's eula endpoint. GetCurrent fetches the
 * current licence of a given kind without sending credentials. Accept posts a licence as JSON
 * together with the signed-in user's token.
 */
using Eldalor.DevStore.Authentication;
using Eldalor.DevStore.Domain;
using Clide.CommonComposition;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reactive.Linq;

namespace Eldalor.DevStore.Client
{
    [Component(IsSingleton = true)]
    class EulasClient : IEulasClient
    {
        private const string ServiceResourcePath = "eula/";

        private IAuthenticationContext authenticationContext;
        private IHttpClientFactory httpFactory;

        public EulasClient(IAuthenticationContext authenticationContext, IHttpClientFactory httpFactory)
        {
            this.authenticationContext = authenticationContext;
            this.httpFactory = httpFactory;
        }

        public void Accept(Eula eula)
        {
            var client = httpFactory.CreateClient("https://api.store.example/eula/");
            // Requires a signed-in user, because the token is read from the context user without a
            // check.
            client.DefaultRequestHeaders.Authorization = SimpleWebToken.BuildAuthenticationHeader(authenticationContext.User.GetSwt());

            client.Post("me", new JsonContent(eula));
        }

        public Eula GetCurrent(EulaKind kind)
        {
            var client = httpFactory.CreateEntityClient("https://api.store.example/eula/");
            Eula result = null;
            // The kind is sent in lower case, so EulaKind.User becomes current?kind=user. The
            // status is ignored, and result is whatever TryGet assigns.
            var response = client.TryGet(string.Format("current?kind={0}", kind.ToString().ToLower()), out result);
            return result;
        }
    }
}
