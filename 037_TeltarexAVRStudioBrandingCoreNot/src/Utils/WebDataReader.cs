/*
 * Downloads a URL with WebClient and returns the body as a string. Each request carries a
 * User-Agent made of product name and build version.
 */
namespace Teltarex.AVRStudio.Branding.CoreNotificationProvider.Utils
{
    using System;
    using System.Net;
    using Teltarex.AVRStudio.Branding.CoreNotificationProvider.Interfaces;
    using ObvaFen.Services;
    using Teltarex.VsIde.AvrStudio.Utils;

    public class WebDataReader : IWebDataReader
    {
        public WebDataReader() 
        {
            UserAgent = string.Format("{0}/{1}", Branding.ProductName, Installation.BuildVersion);
        }

        public string UserAgent { get; private set; }

        public string GetData(Uri url)
        {
            WebClient request = new WebClient();
            request.Headers[HttpRequestHeader.UserAgent] = UserAgent;
            byte[] availableUpdates = request.DownloadData(url);
            // The bytes are decoded with the WebClient's Encoding property, not with a charset
            // read from the response.
            return request.Encoding.GetString(availableUpdates);
        }
    }
}
