/*
 * Sends JSON requests to a server by POST and turns the JSON reply into a typed object. One shared
 * HttpClient has a 10-second timeout. The static ServerToken is taken from the auth header of
 * successful replies and sent back on every later request, so all callers share one session token.
 * The main-server helpers use the address set by InitMainServer, so that call must come first.
 * When a request fails, the service can retry it once, and it finally returns the type's default
 * value instead of throwing. RemoteNotificationModel keeps the device token and, for a logged-in
 * user, reports it through this service.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Collections.Generic;
using Newtonsoft.Json;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Utilities.Analytics;
using Xamarin.Forms;

namespace QuoteTest.Scripts.Communication
{
    public class RemoteNotificationModel
    {
        public static RemoteNotificationModel Instance = new RemoteNotificationModel();

        private string token;

        public string deviceToken => token;

        /// <summary>
        /// The token is stored even when no user is logged in. It is sent to the server only while
        /// logged in. The reply's content is not used.
        /// </summary>
        public async void UpdateToken(string newToken)
        {
            token = newToken;
            if (LoginModel.Instance.IsLoggedIn)
            {
               
                await RestService.Instance.SendRequestToMainServer<UpdateDeviceTokenResponse>(UpdateDeviceTokenRequest.Url, 
                    new UpdateDeviceTokenRequest
                    {
                        userId = UserModel.Instance.UserId,
                        deviceToken = newToken,
                    });
            }
        }
    }

    /// <summary>
    /// Callers reach this class through the static Instance. The constructor is protected, so the
    /// client and serializer are created once per instance.
    /// </summary>
    public class RestService
    {
        public static string ServerAddress = string.Empty;

        public static string AUTH_HEADER_NAME = "X-AUTH-TOKEN";
        public static string ServerToken = null;
        public static RestService Instance = new RestService();

        HttpClient Client;
        private JsonSerializer _serializer = new JsonSerializer();

        protected RestService()
        {
            Client = new HttpClient();
            // Ten seconds. A timeout makes PostAsync throw, and that failure goes through the
            // catch path below.
            Client.Timeout = new TimeSpan(0, 0, 10);   
        }

        public static void InitMainServer(string serverAddress)
        {
            ServerAddress = serverAddress;
        }
        
        /// <summary>
        /// Returns the deserialized body on a success status. Otherwise it returns
        /// default(ResponseType). When retry is true, a failure makes one more call with retry
        /// false, so there are at most two attempts. For example, a 500 status on the first try
        /// leads to a second try, and a second 500 returns default.
        /// </summary>
        private async Task<ResponseType> SendRequestImpl<ResponseType>(string serverAddress, string url, object request, bool retry)
        {
            try
            {
                string fullUrl = serverAddress + url;
                var reqSerialized = JsonConvert.SerializeObject(request);
                var content = new StringContent(reqSerialized, Encoding.UTF8, "application/json");
                // The token goes on the content headers, and only after a reply has supplied one.
                if (ServerToken != null)
                {
                    content.Headers.Add(AUTH_HEADER_NAME, ServerToken);
                }

                HttpResponseMessage response = await Client.PostAsync(fullUrl, content);
                if (response.IsSuccessStatusCode)
                {
                    // The token is replaced only when the header is present with at least one
                    // value, and the first value wins. A reply without the header keeps the old
                    // token.
                    if (response.Headers.Contains(AUTH_HEADER_NAME))
                    {
                        List<string> temp = new List<string>(response.Headers.GetValues(AUTH_HEADER_NAME));
                        if (temp.Count > 0)
                            ServerToken = temp[0];
                    }

                    using (var stream = await response.Content.ReadAsStreamAsync())
                    {
                        using (var reader = new StreamReader(stream))
                        {
                            using (JsonTextReader json = new JsonTextReader(reader))
                            {
                                if (SettingsModel.DEV)
                                {
                                    await response.Content.ReadAsStringAsync();
                                }

                                return _serializer.Deserialize<ResponseType>(json);
                            }
                        }
                    }
                }

                // This is reached on a non-success status code. No exception is thrown there, so
                // the retry is handled here as well as in the catch.
                if (retry)
                    return await SendRequestImpl<ResponseType>(serverAddress, url, request, false);

                return default(ResponseType);
            }
            catch (Exception e)
            {
                // The error is logged with the request's type and the full URL before any retry.
                AnalyticsTracker.TrackError(e, "Failed request " + request?.GetType() + " for url = " + serverAddress +
                                               url);

                AnalyticsTracker.SendEvent("Debug", "message", "RestService.Catch " + e.Message + " " + e.StackTrace);
                if (retry)
                {
                    return await SendRequestImpl<ResponseType>(serverAddress, url, request, false);
                }
                return default(ResponseType);
            }
        }

        /// <summary>
        /// Used with retry enabled, so a failure is attempted once more.
        /// </summary>
        public async Task<ResponseType> SendRequestToMainServer<ResponseType>(string url, object request)
        {
            return await SendRequestImpl<ResponseType>(ServerAddress, url, request, true);
        }

        public async Task<ResponseType> SendRequestWithoutRetryToMainServer<ResponseType>(string url, object request)
        {
            return await SendRequestImpl<ResponseType>(ServerAddress, url, request, false);
        }

        /// <summary>
        /// Plain GET of a full address; the body comes back as text. Failures are thrown to the
        /// caller.
        /// </summary>
        public Task<string> SendRequest(string fullUrl)
        {
            return Client.GetStringAsync(fullUrl);
        }

        /// <summary>
        /// Retry defaults to false, unlike SendRequestToMainServer.
        /// </summary>
        public async Task<ResponseType> SendRequest<ResponseType>(string serverAddress, string url, object request, bool retry = false)
        {
            return await SendRequestImpl<ResponseType>(serverAddress, url, request, retry);
        }
    }
}
