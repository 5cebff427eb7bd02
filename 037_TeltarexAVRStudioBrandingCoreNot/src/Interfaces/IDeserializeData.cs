/*
 * Contract for turning an XML string into an object of a requested type.
 */
namespace Teltarex.AVRStudio.Branding.CoreNotificationProvider.Interfaces
{
    public interface IDeserializeData
    {
        T DeserializeInfoFromString<T>(string xmlData);
    }
}
