using ZalreTia.Interfaces.Communication;
using ZalreTia.Interfaces.Managers;
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace ZalreTia.Communication.HttpClients
{
    /// <summary>
    /// Wraps one shared HttpClient that has gzip and deflate decompression and a 60 second default
    /// timeout.
    /// </summary>
    public class HttpClientService : IHttpClientService
    {
        private readonly ILoggerManager _loggerManager;
        private HttpClient _httpClient;
        HttpClientHandler _httpClientHandler;

        public HttpClientService(ILoggerManager loggerManager)
        {
            _loggerManager = loggerManager;
            _httpClientHandler = new()
            {
                AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate
            };
            _httpClient = new HttpClient(_httpClientHandler);
            _httpClient.Timeout = TimeSpan.FromSeconds(60);
        }

        public async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            _loggerManager.Start();
            // The linked source carries the caller's cancellation, so a cancel from the caller can
            // be told apart from a timeout below.
            using var timeoutCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

            try
            {
                // ResponseHeadersRead returns once the headers arrive; the caller reads the body
                // and disposes the response.
                var response = await _httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, timeoutCts.Token);
                _loggerManager.End();
                return response;
            }
            catch (WebException)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    throw new OperationCanceledException("A task was canceled.", cancellationToken);
                }
                throw;
            }
            catch (OperationCanceledException oex)
            {
                // Only the caller's token counts as a cancel; any other OperationCanceledException
                // here comes from HttpClient.Timeout and is rethrown as TimeoutException.
                if (cancellationToken.IsCancellationRequested)
                {
                    // The task was canceled by the cancellation token passed from outside caller.
                    // Assume that user requested cancelation, rethrow actual exception.
                    throw;
                }
                throw new TimeoutException(oex.Message);
            }
        }

        public async Task<HttpResponseMessage> SendWithoutCancellationAsync(HttpRequestMessage request)
        {
            _loggerManager.Start();
            // Only the client Timeout limits this call, and a timeout surfaces as the raw
            // cancellation exception.
            var response = await _httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
            _loggerManager.End();
            return response;
        }

        /// <summary>
        /// Allwos to dynamically change the timeout setting
        /// </summary>
        /// <param name="timeout">If NULL then the timeout setting wont change</param>
        public void SetTimeout(double? timeout)
        {
            _loggerManager.Start();

            if (timeout != null)
            {
                // HttpClient allows Timeout to be set only before its first request, so a new client
                // over the same handler takes the new timeout; requests in flight keep the old one.
                _httpClient = new HttpClient(_httpClientHandler, false)
                {
                    Timeout = TimeSpan.FromSeconds(timeout.Value)
                };
            }

            _loggerManager.End();
        }
        
        public void Dispose()
        {
            _loggerManager.Start();
            _httpClient?.Dispose();
            _httpClientHandler?.Dispose();
            _loggerManager.End();
        }
    }
}
