namespace ZalreTia.Interfaces.Communication;

/// <summary>
/// Sends HTTP requests with or without a cancellation token and sets a nullable timeout; the
/// service is disposable.
/// </summary>
public interface IHttpClientService : IDisposable
{
    Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken);
    Task<HttpResponseMessage> SendWithoutCancellationAsync(HttpRequestMessage httpRequestMessage);

    void SetTimeout(double? timeout);
}
