/*
 * Fetches the body at a URL as text; the provider reads the update XML through it.
 */
namespace Teltarex.AVRStudio.Branding.CoreNotificationProvider.Interfaces
{
    using System;

    public interface IWebDataReader
    {
        string GetData(Uri url);
    }
}
