/*
 * Web client for sync calls: GET, POST of objects or streams, file download and server existence
 * checks, each addressed by a URL part. CancellationTokenSource and UserId are settable shared
 * state. Typed results require T to be a class with a parameterless constructor.
 */
namespace ZalreTia.Interfaces.Communication;

public interface ISyncWebClient
{
    CancellationTokenSource CancellationTokenSource { get; set; }
    string UserId { get; set; }

    Task<bool> CheckServerExists(string methodWithParamsUrlPart, string serverUrl);
    Task<T> Get<T>(string methodWithParamsUrlPart) where T : class, new();
    Task<T> GetWithoutCancellation<T>(string apiUrl) where T : class, new();

    Task<T> Post<T>(string methodWithParamsUrlPart, object postData) where T : class, new();
    Task<T> PostAsStream<T>(string methodWithParamsUrlPart, Stream stream) where T : class, new();
    Task<T> PostWithoutCancellation<T>(string methodWithParamsUrlPart, object postData) where T : class, new();

    Task<Stream> DownloadFile(string methodWithParamsUrlPart);
    void SetTimeout(double? timeout);
}
