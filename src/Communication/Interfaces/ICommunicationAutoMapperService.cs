/*
 * Deserializes a response string to T and maps one object to another.
 */
namespace ZalreTia.Communication.Interfaces;

public interface ICommunicationAutoMapperService
{
    T DeserializeObject<T>(string response);

    object MapObject(object sourceObject);
}
