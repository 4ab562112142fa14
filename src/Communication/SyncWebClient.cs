/*
 * Sends the app's HTTP requests to the sync server and turns the JSON replies into typed DTOs.
 * Every request is built by PrepareRequest, which joins a base address with the endpoint part and
 * adds headers identifying the device, user, jobsite, session token, app version and platform.
 * Requests go out through the injected HTTP client service, either with the token from the shared
 * CancellationTokenSource or without one. FormatHttpResponseMessage then checks each reply's body
 * and status. The POST methods turn any exception into an error CommunicationDto, while the GET
 * methods and DownloadFile let exceptions reach the caller.
 */
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.CustomExceptions;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Communication.Interfaces;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Communication;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using Newtonsoft.Json;
using System.Net;
using System.Net.Http.Headers;

namespace ZalreTia.Communication;

public partial class SyncWebClient : ISyncWebClient
{
    private readonly ILoggerManager _loggerManager;
    private readonly IAppSettingsHelper _appSettings;
    private readonly IUserManager _userManager;
    private readonly IConstService _constService;
    private readonly IApplicationVersion _applicationVersion;
    /// <summary>
    /// All sending and timeout handling is delegated to this service; the class never creates an
    /// HttpClient of its own.
    /// </summary>
    private readonly IHttpClientService _httpClient;
    private readonly ISessionService _sessionService;
    private readonly IDeviceHelper _deviceHelper;
    private readonly ICommunicationAutoMapperService _communicationAutoMapperService;

    private readonly IJobsitesInfoHelper _jobsitesInfoHelper;


    public SyncWebClient(ILoggerManager loggerManager, IAppSettingsHelper appSettings,
        IUserManager userManager, IConstService constService, IApplicationVersion applicationVersion,
        IHttpClientService httpClient, ISessionService sessionService, IDeviceHelper deviceHelper,
        ICommunicationAutoMapperService communicationAutoMapperService, IJobsitesInfoHelper jobsitesInfoHelper)
    {
        _loggerManager = loggerManager;
        _appSettings = appSettings;
        _userManager = userManager;
        _constService = constService;
        _applicationVersion = applicationVersion;
        _httpClient = httpClient;
        _sessionService = sessionService;
        _deviceHelper = deviceHelper;
        _communicationAutoMapperService = communicationAutoMapperService;
        _jobsitesInfoHelper = jobsitesInfoHelper;
    }

    /// <summary>
    /// Assigned by callers before a run. Get, Post and PostAsStream read its Token, so while it is
    /// null they fail; in the POST methods that failure comes back as an error DTO.
    /// </summary>
    public CancellationTokenSource CancellationTokenSource { get; set; }
    /// <summary>
    /// When set, it takes priority over the logged-in user's Id in the UserId header.
    /// </summary>
    public string UserId { get; set; }

    public async Task<T> Get<T>(string methodWithParamsUrlPart) where T : class, new()
    {
        _loggerManager.Info("Sending GET request to API with method "+ methodWithParamsUrlPart);
        var httpRequest = await GetHttpRequest(_sessionService.GetToken(), methodWithParamsUrlPart);
        // Cancelling the shared source aborts this send.
        var httpResponseMessage = await _httpClient.SendAsync(httpRequest, CancellationTokenSource.Token);

        return await FormatHttpResponseMessage<T>(httpResponseMessage);
    }

    public async Task<T> GetWithoutCancellation<T>(string methodWithParamsUrlPart) where T : class, new()
    {
        _loggerManager.Info("Sending GET request to API with method "+ methodWithParamsUrlPart);
        var httpRequest = await GetHttpRequest(_sessionService.GetToken(), methodWithParamsUrlPart);
        // Identical to Get except that no token is passed, so Cancel on the shared source cannot
        // stop this request.
        var httpResponseMessage = await _httpClient.SendWithoutCancellationAsync(httpRequest);

        return await FormatHttpResponseMessage<T>(httpResponseMessage);
    }

    public async Task<bool> CheckServerExists(string methodWithParamsUrlPart, string serverUrl)
    {
        var httpRequest = await GetHttpRequest(_sessionService.GetToken(), methodWithParamsUrlPart, serverUrl);
        var httpResponseMessage = await _httpClient.SendWithoutCancellationAsync(httpRequest);
        // Only the status matters here: the body is never read, and any 2xx reply counts as the
        // server existing.
        return httpResponseMessage.IsSuccessStatusCode;
    }

    public async Task<T> Post<T>(string methodWithParamsUrlPart, object postData) where T : class, new()
    {
        try
        {
            _loggerManager.Info("Sending POST request to API with method "+methodWithParamsUrlPart);
            // The body is serialised before the request is built, so a serialisation error also
            // ends up in the catch below.
            var httpRequest = await PostHttpRequest(_sessionService.GetToken(), methodWithParamsUrlPart, GetPostContent(postData));
            var httpResponseMessage = await _httpClient.SendAsync(httpRequest, CancellationTokenSource.Token);

            return await FormatHttpResponseMessage<T>(httpResponseMessage);
        }
        catch (Exception e)
        {
            _loggerManager.Error(_sessionService.GetToken(), e.Message, e);
            // The DTO is built for the exact type T when T is a CommunicationDto; for any
            // other T the caller receives null.
            return CreateErrorResponse<T>(e);
        }
    }

    public async Task<T> PostAsStream<T>(string methodWithParamsUrlPart, Stream stream) where T : class, new()
    {
        try
        {
            // StreamContent reads the caller's stream from its current position when the request
            // is sent, so the stream has to stay readable until this call completes.
            var streamContent = new StreamContent(stream);
            _loggerManager.Info("Sending POST request with stream content to API with method "+methodWithParamsUrlPart);
            var httpRequest = await PostStreamHttpRequest(_sessionService.GetToken(), methodWithParamsUrlPart, streamContent);
            var httpResponseMessage = await _httpClient.SendAsync(httpRequest, CancellationTokenSource.Token);

            return await FormatHttpResponseMessage<T>(httpResponseMessage);
        }
        catch (Exception e)
        {
            _loggerManager.Error(_sessionService.GetToken(), e.Message, e);
            return CreateErrorResponse<T>(e);
        }
    }

    public async Task<T> PostWithoutCancellation<T>(string methodWithParamsUrlPart, object postData) where T : class, new()
    {
        try
        {
            _loggerManager.Info("Sending POST request to API with method "+methodWithParamsUrlPart);
            var httpRequest = await PostHttpRequest(_sessionService.GetToken(), methodWithParamsUrlPart, GetPostContent(postData));
            // Not stoppable through the shared source, though failures still come back as an error
            // DTO, just as in Post.
            var httpResponseMessage = await _httpClient.SendWithoutCancellationAsync(httpRequest);

            return await FormatHttpResponseMessage<T>(httpResponseMessage);
        }
        catch (Exception e)
        {
            _loggerManager.Error(_sessionService.GetToken(), e.Message, e);
            return CreateErrorResponse<T>(e);
        }
    }

    /// <param name="methodWithParamsUrlPart">The method with params URL part.</param>
    public async Task<Stream> DownloadFile(string methodWithParamsUrlPart)
    {
        _loggerManager.Start(nameof(DownloadFile));

        var httpRequest = await GetHttpRequest(_sessionService.GetToken(), methodWithParamsUrlPart);
        var httpResponseMessage = await _httpClient.SendWithoutCancellationAsync(httpRequest);

        // A 403 throws ForbiddenException carrying the reason parsed from the body, and a 404
        // returns null. Any other failure status throws NetworkException. None of these paths logs
        // End.
        if (!httpResponseMessage.IsSuccessStatusCode)
        {
            var responseContent = await httpResponseMessage.Content.ReadAsStringAsync();

            _loggerManager.Error(_sessionService.GetToken(), "Request: " + methodWithParamsUrlPart + " returned not successful status code " + httpResponseMessage.ReasonPhrase + "," + responseContent);
            if (httpResponseMessage.StatusCode == HttpStatusCode.Forbidden)
            {
                ThrowForbiddenException(responseContent);
            }
            if (httpResponseMessage.StatusCode == HttpStatusCode.NotFound)
            {
                // A missing file is not reported as an error, so callers have to handle a null
                // stream.
                return null;
            }

            throw new NetworkException(ErrorCode.UnsuccessfulNetworkOperation);
        }

        // The content stream is returned as it is, so the file is actually read by the caller
        // after this method has returned.
        var stream = await httpResponseMessage.Content.ReadAsStreamAsync();

        _loggerManager.End();
        return stream;
    }

    public void SetTimeout(double? timeout)
    {
        // A null timeout is passed on unchanged; its meaning is decided by the HTTP client
        // service.
        _httpClient.SetTimeout(timeout);
    }

    /// <summary>
    /// The body goes out as JSON, serialised with Newtonsoft as the responses are read.
    /// </summary>
    private static StringContent GetPostContent(object postData)
    {
        return new StringContent(JsonConvert.SerializeObject(postData), System.Text.Encoding.UTF8, "application/json");
    }

    private async Task<HttpRequestMessage> PostHttpRequest(Guid token, string methodWithParamsUrlPart, StringContent content)
    {
        _loggerManager.Start(nameof(PostHttpRequest));

        var httpRequest = await PrepareRequest(token, methodWithParamsUrlPart, HttpMethod.Post);
        httpRequest.Content = content;
        _loggerManager.End();
        return httpRequest;
    }

    /// <summary>
    /// Posts the stream HTTP request.
    /// </summary>
    /// <param name="methodWithParamsUrlPart">The method with params URL part.</param>
    /// <param name="streamContent">Content of the stream.</param>
    private async Task<HttpRequestMessage> PostStreamHttpRequest(Guid token, string methodWithParamsUrlPart, StreamContent streamContent)
    {
        _loggerManager.Start(nameof(PostStreamHttpRequest));

        var httpRequest = await PrepareRequest(token, methodWithParamsUrlPart, HttpMethod.Post);
        httpRequest.Content = streamContent;
        // StreamContent has no content type of its own, so the binary type is set here explicitly.
        httpRequest.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
        _loggerManager.End();
        return httpRequest;
    }

    private async Task<HttpRequestMessage> GetHttpRequest(Guid token, string methodWithParamsUrlPart, string serverUrl = null)
    {
        _loggerManager.Start(nameof(GetHttpRequest));

        // Only CheckServerExists passes serverUrl; every other caller falls back to the stored
        // server address.
        var httpRequest = await PrepareRequest(token, methodWithParamsUrlPart, HttpMethod.Get, serverUrl);
        _loggerManager.End();
        return httpRequest;
    }

    private async Task<HttpRequestMessage> PrepareRequest(Guid token, string methodWithParamsUrlPart, HttpMethod method, string serverUrl = null)
    {
        _loggerManager.Start(nameof(PrepareRequest));
        var url = new Uri((serverUrl ?? _appSettings.GetAppSettingOrDefault(_constService.AppSettings.SERVER_URL, "")) + methodWithParamsUrlPart);
        // DeviceId is taken from the stored installation id, with an empty string as the default.
        var httpRequest = new HttpRequestMessage
        {
            RequestUri = url,
            Method = method,
            Headers =
            {
                { "DeviceId", _appSettings.GetAppSettingOrDefault(_constService.AppSettings.INSTALLATION_ID, "") }
            }
        };
        // The UserId property wins over the logged-in user; if neither is available, the value
        // added is null.
        httpRequest.Headers.Add("UserId", UserId ?? _userManager.CurrentUser?.Id);
        httpRequest.Headers.Add("MobileAppUserId", _userManager.CurrentUser?.MobileAppUserId);
        // The session token that the public method fetched just before building the request.
        httpRequest.Headers.Add("RequestToken", token.ToString());
        httpRequest.Headers.Add("MobileJobsiteId", _jobsitesInfoHelper.GetCurrentJobsiteId());
        httpRequest.Headers.Add("PersonId", _userManager.CurrentUser?.PersonId);
        httpRequest.Headers.Add("Version", _applicationVersion.GetVersion());
        // The platform value is converted to text through string interpolation.
        httpRequest.Headers.Add("Platform", $"{_deviceHelper.Platform}");
        _loggerManager.End();
        return httpRequest;
    }

    private async Task<T> FormatHttpResponseMessage<T>(HttpResponseMessage httpResponseMessage) where T : class, new()
    {
        _loggerManager.Start(nameof(FormatHttpResponseMessage));

        _loggerManager.Debug($"Response HTTP status code has {httpResponseMessage.StatusCode} status.");
        // Order matters. The body is read, parsed and type-checked before the status code is
        // examined, so an empty body throws NetworkException and malformed JSON throws from the
        // deserialiser even on a 403. ForbiddenException is reached only when a 403 body parses as
        // one of the accepted CommunicationDto types.
        var responseContent = await httpResponseMessage.Content.ReadAsStringAsync();
        if (string.IsNullOrEmpty(responseContent))
        {
            throw new NetworkException(ErrorCode.UnsuccessfulNetworkOperation);
        }
        // A JSON body of null deserialises to null, which the type check below rejects.
        var response = JsonConvert.DeserializeObject<T>(responseContent);
        // The check is an exact runtime type match against the list below, so in practice it asks
        // whether T is listed. CommunicationDto<bool> passes, for instance, while an unlisted
        // CommunicationDto<int> would throw even on a well-formed reply.
        if (!ValidateResponseType(response))
        {
            _loggerManager.Error(_sessionService.GetToken(), $"Invalid response type {typeof(T).Name}.");
            throw new NetworkException(ErrorCode.UnsuccessfulNetworkOperation);
        }

        if (!httpResponseMessage.IsSuccessStatusCode)
        {
            _loggerManager.Warning("Request returned not successful status code " + httpResponseMessage.ReasonPhrase + "," + responseContent);
            if (httpResponseMessage.StatusCode == HttpStatusCode.Forbidden)
            {
                ThrowForbiddenException(responseContent);
            }

            throw new NetworkException(ErrorCode.UnsuccessfulNetworkOperation);
        }

        _loggerManager.End();
        return response;
    }

    private static T CreateErrorResponse<T>(Exception e) where T : class
    {
        var type = typeof(T);
        // Activator calls the constructor of the concrete CommunicationDto that takes the
        // exception, giving an object of exactly type T. The other branch builds a
        // CommunicationDto wrapping T, which the as-cast cannot turn back into T.
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(CommunicationDto<>))
        {
            return Activator.CreateInstance(type, e) as T;
        }
        return new CommunicationDto<T>(e) as T;
    }

    private void ThrowForbiddenException(string responseContent)
    {
        // The same body is parsed a second time, now as a ForbiddenReason, so that the server's
        // reason travels to the caller inside the exception.
        var forbiddenReason = JsonConvert.DeserializeObject<ForbiddenReason>(responseContent);
        throw new ForbiddenException(ErrorCode.Forbidden, forbiddenReason);
    }


    private bool ValidateResponseType(object response)
    {
        // Type objects are compared with ==, so a subclass or a differently parameterised
        // CommunicationDto does not match.
        if (response != null && GetValidResponseTypes().Any(validType => validType == response.GetType()))
        {
            return true;
        }
        return false;
    }

    // add new types 
    private List<Type> GetValidResponseTypes()
    {
        // A new list is built on every validation; Any stops at the first matching entry.
        return new List<Type>
        {
            typeof(CommunicationDto<bool>),
            typeof(CommunicationDto<string>),
            typeof(CommunicationDto<string>),
            typeof(CommunicationDto<CommonNoninjectables.DTOs.SyncDto>),
            typeof(CommunicationDto<CommonNoninjectables.DTOs.UploadLemDataDto>),
            typeof(CommunicationDto<CommonNoninjectables.Models.UserModel>),
            typeof(CommunicationDto<List<CommonNoninjectables.Models.JobsiteModel>>),
            typeof(CommunicationDto<CommonNoninjectables.SyncResult.UploadLemResultDto>),
            typeof(CommunicationDto<CommonNoninjectables.DTOs.UploadPictureDto>),
            typeof(CommunicationDto<CommonNoninjectables.DTOs.LogDto>),
            typeof(CommunicationDto<CommonNoninjectables.SyncResult.MovementSyncValidationResult>),
            typeof(CommunicationDto<CommonNoninjectables.SyncResult.InspectionSyncValidationResult>),
            typeof(CommunicationDto<CommonNoninjectables.SyncResult.RequestSyncValidationResult>)
        };
    }
}
