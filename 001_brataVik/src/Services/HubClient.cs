/*
 * Sends POST requests to the hub API and turns each reply into an ApiResponseData<TOut>. The
 * public overloads differ only in which bearer token they use: the EdgeToken from app settings, or
 * the user token read from secure storage. The targeted overloads first add a target identifier to
 * the model. Every path builds its request through CreateRequest and ends in the private
 * SendRequestAsync(HttpRequestMessage). That method deserializes the reply, checks the ForceUpdate
 * and AccessDenied flags, records the last activity time, and maps 401 and 403 to a forced logout.
 * A missing token or identifier also triggers ForceLogout, which ends the session through
 * SessionManager and returns a failed response.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using EnsureThat;
using Essential.Interfaces;
using brataVik.Constants;
using brataVik.DTO.Hub.Request;
using brataVik.DTO.Hub.Response;
using brataVik.Enum;
using brataVik.Helpers;
using brataVik.Models;
using brataVik.Services.Interfaces;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace brataVik.Services
{
    public class HubClient
    {
        private readonly ITargetHostEnvironmentService _targetHostEnvironmentService;
        private readonly IHubEndpointService _hubEndpointService;
        private readonly ISecureStorageService _secureStorageService;
        private readonly IHttpClientFactory _httpClientFactory;
        /// <summary>
        /// Used only to read response bodies. Request bodies are written with the static
        /// JsonConvert instead, so settings on this instance do not affect outgoing JSON.
        /// </summary>
        private readonly JsonSerializer _jsonSerializer;
        private readonly AppSettings _appSettings;
        private readonly IXamarinEssentials _xamarinEssentials;
        /// <summary>
        /// Taken from LoggingHelper rather than injected, and passed to ErrorManagementService when
        /// a request fails.
        /// </summary>
        private readonly ILogger _logger;

        public HubClient(
            IHttpClientFactory httpClientFactory,
            JsonSerializer jsonSerializer,
            ISecureStorageService secureStorageService,
            ITargetHostEnvironmentService targetHostEnvironmentService,
            IHubEndpointService hubEndpointService,
            IOptions<AppSettings> appSettings,
            IXamarinEssentials xamarinEssentials)
        {
            _httpClientFactory = EnsureArg.IsNotNull(httpClientFactory, nameof(httpClientFactory));
            _jsonSerializer = EnsureArg.IsNotNull(jsonSerializer, nameof(jsonSerializer));
            _secureStorageService = EnsureArg.IsNotNull(secureStorageService, nameof(secureStorageService));
            _targetHostEnvironmentService = EnsureArg.IsNotNull(targetHostEnvironmentService,
                nameof(targetHostEnvironmentService));
            _hubEndpointService = EnsureArg.IsNotNull(hubEndpointService, nameof(hubEndpointService));
            _appSettings = EnsureArg.IsNotNull(appSettings.Value, nameof(appSettings));
            _xamarinEssentials = EnsureArg.IsNotNull(xamarinEssentials, nameof(xamarinEssentials));
            _logger = LoggingHelper.Log();
        }

        public async Task<ApiResponseData<TOut>> SendRequestAsync<TOut>(
            string uri
        ) where TOut : BaseResponseData
        {
            EnsureArg.IsNotNullOrEmpty(uri, nameof(uri));
            // Authenticates with the app-wide EdgeToken from settings, not the signed-in user's
            // token, so this overload works without a user session.
            return await SendRequestAsync<TOut>(uri, _appSettings.EdgeToken);
        }

        /// <summary>
        /// Sends a POST with no model, so CreateRequest falls back to an empty JSON object "{}" as
        /// the body.
        /// </summary>
        private async Task<ApiResponseData<TOut>> SendRequestAsync<TOut>(
            string uri,
            string authToken
        ) where TOut : BaseResponseData
        {
            EnsureArg.IsNotNullOrEmpty(uri, nameof(uri));
            EnsureArg.IsNotNullOrEmpty(authToken, nameof(authToken));
            var httpRequestMessage = CreateRequestWithHeaderOnly(uri, authToken, HttpMethod.Post);

            return await SendRequestAsync<TOut>(httpRequestMessage);
        }

        public async Task<ApiResponseData<TOut>> SendRequestAsync<TIn, TOut>(
            string uri,
            TIn model
        ) where TIn : VersionedRequestData
            where TOut : BaseResponseData
        {
            EnsureArg.IsNotNullOrEmpty(uri, nameof(uri));
            EnsureArg.IsNotNull(model, nameof(model));
            return await SendRequestAsync<TIn, TOut>(uri, _appSettings.EdgeToken, model);
        }

        public async Task<ApiResponseData<TOut>> SendNonTargetedRequestAsync<TIn, TOut>(
            string uri,
            TIn model
        ) where TIn : VersionedRequestData
            where TOut : BaseResponseData
        {
            EnsureArg.IsNotNullOrEmpty(uri, nameof(uri));
            EnsureArg.IsNotNull(model, nameof(model));

            // The user token is read from secure storage on every call. An empty or missing token
            // ends the session instead of sending an unauthenticated request.
            var userToken = await _secureStorageService.Get(AppConstants.SecureStorage.UserToken);
            if (string.IsNullOrEmpty(userToken))
            {
                return ForceLogout<TOut>(AutoLogoutType.InvalidSession);
            }

            return await SendRequestAsync<TIn, TOut>(uri, userToken, model);
        }

        public async Task<ApiResponseData<TOut>> SendTargetedRequestAsync<TIn, TOut>(
            string uri,
            TIn model
        ) where TIn : TargetedRequestData
            where TOut : BaseResponseData
        {
            EnsureArg.IsNotNullOrEmpty(uri, nameof(uri));
            EnsureArg.IsNotNull(model, nameof(model));

            // Resolves the current target host for this call. Without one the request cannot be
            // addressed, so the user is logged out.
            var targetHostIdentifier = await _targetHostEnvironmentService.GetCurrentTargetHostIdentifierAsync();
            if (string.IsNullOrEmpty(targetHostIdentifier))
            {
                return ForceLogout<TOut>(AutoLogoutType.InvalidSession);
            }

            // Appends to the caller's own TargetIdentifiers list, so the model passed in is
            // changed by this call.
            model.TargetIdentifiers.Add(targetHostIdentifier);

            var userToken = await _secureStorageService.Get(AppConstants.SecureStorage.UserToken);
            if (string.IsNullOrEmpty(userToken))
            {
                return ForceLogout<TOut>(AutoLogoutType.InvalidSession);
            }

            return await SendRequestAsync<TIn, TOut>(uri, userToken, model);
        }

        public async Task<ApiResponseData<TOut>> SendTargetedRequestAsync<TIn, TOut>(
            string uri,
            TIn model,
            string targetIdentifier
        ) where TIn : TargetedRequestData
            where TOut : BaseResponseData
        {
            EnsureArg.IsNotNullOrEmpty(uri, nameof(uri));
            EnsureArg.IsNotNull(model, nameof(model));
            EnsureArg.IsNotNullOrEmpty(targetIdentifier, nameof(targetIdentifier));

            // Uses the identifier given by the caller and skips the current-host lookup. The
            // identifier is still appended to the caller's model.
            model.TargetIdentifiers.Add(targetIdentifier);
            var userToken = await _secureStorageService.Get(AppConstants.SecureStorage.UserToken);
            if (string.IsNullOrEmpty(userToken))
            {
                return ForceLogout<TOut>(AutoLogoutType.InvalidSession);
            }

            return await SendRequestAsync<TIn, TOut>(uri, userToken, model);
        }

        public async Task<ApiResponseData<TOut>> SendRequestAsync<TIn, TOut>(
            string uri,
            string authToken,
            TIn model
        ) where TIn : VersionedRequestData
            where TOut : BaseResponseData
        {
            EnsureArg.IsNotNullOrEmpty(uri, nameof(uri));
            EnsureArg.IsNotNullOrEmpty(authToken, nameof(authToken));
            EnsureArg.IsNotNull(model, nameof(model));

            // Stamps the app version and build onto the model before serialization, overwriting
            // any values the caller set. The server's ForceUpdate flag is based on these values.
            model.Version = _xamarinEssentials.CurrentVersion;
            model.BuildNumber = _xamarinEssentials.CurrentBuild;

            var httpRequestMessage = CreateRequestWithHeaderAndBody(uri, authToken, HttpMethod.Post, model);

            return await SendRequestAsync<TOut>(httpRequestMessage);
        }

        private async Task<ApiResponseData<TOut>> SendRequestAsync<TOut>(
            HttpRequestMessage httpRequestMessage
        ) where TOut : BaseResponseData
        {
            EnsureArg.IsNotNull(httpRequestMessage, nameof(httpRequestMessage));

            try
            {
                var httpClient = _httpClientFactory.CreateClient(HubConstants.Api.HttpClientName);
                // The response is disposed when the method returns, which is why the body is fully
                // deserialized here before returning.
                using var httpResponseMessage = await httpClient.SendAsync(httpRequestMessage);
                if (httpResponseMessage is not null)
                {
                    if (httpResponseMessage.IsSuccessStatusCode)
                    {
                        // Deserializes straight from the stream through JsonTextReader, without
                        // first reading the whole body into a string.
                        await using var stream = await httpResponseMessage.Content.ReadAsStreamAsync();
                        using var sr = new StreamReader(stream);
                        using var jsonTextReader = new JsonTextReader(sr);

                        var apiResponseData = _jsonSerializer.Deserialize<ApiResponseData<TOut>>(jsonTextReader);
                        // When Data is null the flag checks are skipped and the response, possibly
                        // null itself, is returned as is.
                        if (apiResponseData?.Data is not null)
                        {
                            // The "is true" pattern treats a null flag like false. The first
                            // server error, if any, becomes the logout message.
                            if (apiResponseData.Data.ForceUpdate is true)
                            {
                                return ForceLogout<TOut>(AutoLogoutType.InvalidVersion,
                                    apiResponseData.Errors.FirstOrDefault());
                            }

                            if (apiResponseData.Data.AccessDenied is true)
                            {
                                return ForceLogout<TOut>(AutoLogoutType.AccessDenied,
                                    apiResponseData.Errors.FirstOrDefault());
                            }
                        }

                        // Stores the local time of the last successful reply in the application
                        // properties and persists it. Failed or logged-out calls do not update it.
                        Application.Current.Properties[AppConstants.ApplicationProperties.LastKnownAppActivityTime] = DateTime.Now;
                        await Application.Current.SavePropertiesAsync();
                        return apiResponseData;
                    }

                    // Only 401 and 403 log the user out. Any other non-success status falls
                    // through to the throw below.
                    if (httpResponseMessage.StatusCode == HttpStatusCode.Unauthorized ||
                        httpResponseMessage.StatusCode == HttpStatusCode.Forbidden)
                    {
                        return ForceLogout<TOut>(AutoLogoutType.InvalidToken);
                    }

                    // Throwing here sends the status into the catch block, so the caller gets the
                    // generic failure response instead of an exception.
                    throw new Exception(httpResponseMessage.ReasonPhrase);
                }

                throw new Exception("Generic empty response error");
            }
            catch (Exception exception)
            {
                ErrorManagementService.LogException(_logger, exception, LogLevel.Error);
                // Replaces every caught exception with the same generic message. The details
                // appear only in the log.
                return new ApiResponseData<TOut> {Success = false, Errors = {"An error has occurred."}};
            }
        }

        /// <summary>
        /// Resolves SessionManager from the service locator at call time, runs the auto logout, and
        /// returns a failed response carrying the same error text.
        /// </summary>
        private ApiResponseData<TOut> ForceLogout<TOut>(
            AutoLogoutType autoLogoutType,
            string error = null
        ) where TOut : BaseResponseData
        {
            var sessionManager = GetService.Resolve<SessionManager>();
            sessionManager.ExecuteAutoLogout(autoLogoutType, error);

            return new ApiResponseData<TOut>
            {
                Success = false,
                Errors = {error},
            };
        }

        private HttpRequestMessage CreateRequestWithHeaderOnly(
            string uri,
            string token,
            HttpMethod method
        )
        {
            EnsureArg.IsNotNullOrEmpty(uri, nameof(uri));
            EnsureArg.IsNotNullOrEmpty(token, nameof(token));
            EnsureArg.IsNotNull(method, nameof(method));

            return CreateRequest(uri, token, method);
        }

        private HttpRequestMessage CreateRequestWithHeaderAndBody<T>(
            string uri,
            string token,
            HttpMethod method,
            T model
        ) where T : class
        {
            EnsureArg.IsNotNullOrEmpty(uri, nameof(uri));
            EnsureArg.IsNotNullOrEmpty(token, nameof(token));
            EnsureArg.IsNotNull(method, nameof(method));
            EnsureArg.IsNotNull(model, nameof(model));

            // Uses JsonConvert's default settings, not the injected serializer.
            var requestBody = JsonConvert.SerializeObject(model);

            return CreateRequest(uri, token, method, requestBody);
        }

        private HttpRequestMessage CreateRequest(
            string uri,
            string token,
            HttpMethod method,
            string requestBody = null
        )
        {
            EnsureArg.IsNotNullOrEmpty(uri, nameof(uri));
            EnsureArg.IsNotNullOrEmpty(token, nameof(token));
            EnsureArg.IsNotNull(method, nameof(method));

            var hubEndpoint = _hubEndpointService.GetHubEndpoint();

            // The URI is plain string concatenation of the hub endpoint and the relative path. No
            // slash is inserted, so one of the two must supply it. An empty or null body becomes
            // "{}", so every request carries a JSON body.
            return new HttpRequestMessage
            {
                Method = method,
                RequestUri = new Uri(hubEndpoint + uri),
                Headers =
                {
                    Authorization = new AuthenticationHeaderValue("Bearer", token)
                },
                Content = new StringContent(
                    !string.IsNullOrEmpty(requestBody) ? requestBody : "{}",
                    Encoding.UTF8,
                    "application/json"
                )
            };
        }
    }
}
