/*
 * Fetches the list of payment checkout URLs from a fixed payments endpoint and shows failures
 * through an optional message box service. PaymentData is a plain holder for credits, method and
 * URL. On HTTP 200 the caller gets the fetched list. In every other case the caller gets whatever
 * TryGet assigned to the out parameter, or null if an exception came first.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Eldalor.DevStore.Client;
using Eldalor.DevStore.Contracts;
using Eldalor.DevStore.Domain;
using Clide;
using Microsoft.IdentityModel.Claims;
using Newtonsoft.Json;
using Eldalor.DevStore.Common;
using System.Windows;

namespace Eldalor.DevStore.Client
{
    internal class PaymentData
	{
		public virtual decimal Credits { get; set; }

		public virtual string Method { get; set; }

		public virtual string Url { get; set; }
	}

    /// <summary>
	/// Retrieves the available payment checkout options.
	/// </summary>
	internal class PaymentOptionsStore
	{
		#region Fields

	    private readonly IAuthenticationContext authenticationContext;
		/// <summary>
		/// This is optional; when it is null, failures are not shown and the method simply returns.
		/// </summary>
		private IMessageBoxService userMessageService = null;

		private readonly IHttpClientFactory httpFactory;

		#endregion

		#region Constructors

		/// <summary>Initializes a new instance of the <see cref="PaymentOptionsStore"/> class.</summary>
		/// <param name="authenticationContext">The authentication context.</param>
		/// <param name="httpFactory">The HTTP client factory.</param>
		/// <param name="userMessageService">The user message service.</param>
		public PaymentOptionsStore(IAuthenticationContext authenticationContext, IHttpClientFactory httpFactory, IMessageBoxService userMessageService = null)
		{
			this.authenticationContext = authenticationContext;
			this.httpFactory = httpFactory;
			this.userMessageService = userMessageService;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Gets the url list for available checkout.
		/// </summary>
		/// <returns>a list of available end-points for payment.</returns>
		public virtual IList<CheckoutUrl> GetPaymentData()
		{
			List<CheckoutUrl> paymentData = null;

			try
			{
				// A new entity client is created on each call, and the list is requested from its
				// "urls" resource.
				var client = this.httpFactory.CreateEntityClient("https://api.store.example/payments/");
				var response = client.TryGet<List<CheckoutUrl>>("urls", out paymentData);
				// Only exactly 200 OK counts as success; for example, 204 No Content goes to the
				// error branch.
				if (response.StatusCode == System.Net.HttpStatusCode.OK)
				{
					return paymentData;
				}
				else
				{
					if (this.userMessageService != null)
					{
						// The response body is preferred as the error text; for example, a 404
						// with an empty body shows its reason phrase instead.
						string err = !string.IsNullOrEmpty(response.Content.ReadAsString()) ? response.Content.ReadAsString() : response.ReasonPhrase;
						this.userMessageService.Show(string.Format("There was a problem getting payment info! ({0})", err));
					}
				}
			}
			catch (Exception e)
			{
				// Whether the request or the content reading fails, a message box service, if
				// present, shows the exception message, and control falls through to the final
				// return.
				if (this.userMessageService != null)
					this.userMessageService.Show(string.Format("Unsupported content type! ({0})", e.Message));
			}
			// This is reached after a non-OK status or an exception, and returns the out value
			// TryGet assigned or the initial null.
			return paymentData;
		}
        #endregion

        #region Tracing

        private static readonly ITraceSource tracer = Tracer.GetSourceFor<PaymentOptionsStore>();

		#endregion
		
	}
}
