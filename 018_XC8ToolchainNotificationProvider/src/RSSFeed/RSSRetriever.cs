/*
 * Downloads the text at a URL as one string; the provider holds its retriever through the
 * interface.
 */
using System;
using System.Net;

namespace XC8ToolchainNotificationProvider.RSSFeed
{
    internal interface IRSSRetriever
    {
        string GetData(Uri url);
    }

    public class RSSRetriever : IRSSRetriever
    {
        public string GetData(Uri url)
        {
            try
            {
                // The bitwise OR adds TLS 1.2 to the process-wide allowed protocols and keeps any
                // protocols already enabled.
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
                using (WebClient client = new WebClient())
                {
                    return client.DownloadString(url);
                }
            }
            catch (WebException webex)
            {
                throw webex;
            }
        }
    }
}
