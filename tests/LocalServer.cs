using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Tests
{
    /// <summary>
    /// A web server on a free port of 127.0.0.1 that answers every request under its address with Body (and ETag,
    /// when set), noting the path asked for: the update, feed, kit-database and pack servers of the tests.
    /// </summary>
    public class LocalServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public readonly string Address;
        public volatile string Body;
        public string ETag;
        public volatile string RequestedPath;

        public LocalServer(string path = "/")
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Address = "http://127.0.0.1:" + port + path;
            listener.Prefixes.Add(Address);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                RequestedPath = context.Request.Url.AbsolutePath;
                if (ETag != null)
                    context.Response.Headers.Add("ETag", ETag);
                byte[] data = Encoding.UTF8.GetBytes(Body);
                context.Response.ContentType = "text/xml";
                context.Response.OutputStream.Write(data, 0, data.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
