/*
 * Static entry point that turns each panel or self-completion API call into a ready IHttpRequest.
 * Each public method picks a base builder: Request for calls without a ticket, RequestPanel to add
 * the panelist ticket when one exists, or RequestSelfComplete for a server the caller gives. It
 * then sets the HTTP method, builds the relative rest context with any query string, serializes a
 * payload with Json.NET, and calls Build. The returned request is initialized but not yet sent.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Web;
using Lormenia.Panel.Mobile.Common.Request;
using CoreLibrary.App;
using CoreLibrary.Utils;
using Newtonsoft.Json;
using Lormenia.Capi.Mobile.Common.Payloads;

namespace CoreLibrary.Sychronization
{
    public class HttpRequestFactory
    {
        private const string ApiVersionPanel = "v1";
        private const string ApiVersionCapi = "v1";

        /// <summary>
        /// Both prefixes are composed from the version constants, so PanelRestApiName is
        /// "api/panelmobile/v1".
        /// </summary>
        private static string PanelRestApiName = $"api/panelmobile/{ApiVersionPanel}";
        private static string SelfCompRestApiName = $"api/selfcompletion/{ApiVersionCapi}";

        // To create panel service rest context
        // <APIRoot><APIVersion>/<Rest Controller>/<Parameters/Queries>
        // Example: http://localhost:50213/panel/api/panelmobile/v1/device
        private HttpRequestFactory()
        {
        }

        /// <summary>
        /// Puts the project segment before the controller, so project "P" and controller "device"
        /// give "api/panelmobile/v1/P/device".
        /// </summary>
        private static string CreatePanelRestContext(string project, string controller, IDictionary<string, object> queryStrings = null)
        {
            return CreateRestContext(PanelRestApiName, string.Format("{0}/{1}", project, controller), queryStrings);
        }

        private static string CreatePanelRestContext(string controller, IDictionary<string, object> queryStrings = null)
        {
            return CreateRestContext(PanelRestApiName, controller, queryStrings);
        }

        private static string CreateSelfCompletionContext(string controller, IDictionary<string, object> queryStrings = null)
        {
            return CreateRestContext(SelfCompRestApiName, controller, queryStrings);
        }

        /// <summary>
        /// Builds "&lt;api&gt;/&lt;controller&gt;" and, for a non-empty query dictionary, appends
        /// "?k1=v1&amp;k2=v2" in the dictionary's enumeration order. Only values are URL-encoded.
        /// Keys and the controller path are appended as given, so a panel or survey id joined into
        /// the path goes in unescaped.
        /// </summary>
        private static string CreateRestContext(string restApiName, string controller, IDictionary<string, object> queryStrings = null)
        {
            var sb = new StringBuilder();
            sb.Append(restApiName).Append("/").Append(controller);

            // A null or empty dictionary adds no "?", so the empty dictionaries passed by
            // GetSurveyList and GetLocationAction give a bare path.
            if (queryStrings != null && queryStrings.Count > 0)
            {
                sb.Append("?");

                bool first = true;
                foreach (var keyValue in queryStrings)
                {
                    if (first)
                    {
                        first = false;
                    }
                    else
                    {
                        sb.Append("&");
                    }
                    // Values are converted with the invariant culture, so decimals keep a dot
                    // separator whatever the device locale: 45.5 becomes "45.5" and true becomes
                    // "True". A null value becomes an empty string and gives "key=".
                    string encodedValue = Convert.ToString(keyValue.Value, CultureInfo.InvariantCulture);
                    sb.Append(keyValue.Key).Append("=").Append(HttpUtility.UrlEncode(encodedValue));
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Reads the panel server URL on every call, so a changed server takes effect on the next
        /// request.
        /// </summary>
        private static HttpRequestBuilder Request()
        {
            string server = PanelMobile.Instance.GetService<PanelServerManager>().GetPanelServerUrl();
            return HttpRequestBuilder.Start().ServerUrl(server);
        }

        /// <summary>
        /// Adds the authentication header only when the panelist manager returns a non-empty
        /// ticket; otherwise the request has no such header.
        /// </summary>
        private static HttpRequestBuilder RequestPanel()
        {
            string ticket = PanelMobile.Instance.GetService<PanelistManager>().GetAuthenticationTicket();
            if (!string.IsNullOrEmpty(ticket))
            {
                return Request().AuthenticationHeader(ticket);
            }
            return Request();
        }

        /// <summary>
        /// Self-completion calls use the server URL the caller passes instead of the panel server,
        /// and they carry no authentication header.
        /// </summary>
        private static HttpRequestBuilder RequestSelfComplete(string serverUrl)
        {
            return HttpRequestBuilder.Start().ServerUrl(serverUrl);
        }

        /// <summary>
        /// Posts the serialized DeviceUpdateRequest to "&lt;panel
        /// api&gt;/&lt;projectId&gt;/device", with the ticket when one is available.
        /// </summary>
        public static IHttpRequest RegisterDevice(string projectId, DeviceUpdateRequest device)
        {
            return RequestPanel().Post().
                    RestContext(CreatePanelRestContext(projectId, "device")).
                    JsonContent(JsonConvert.SerializeObject(device)).
                    Build();
        }

        /// <summary>
        /// Example: panelId "7", latitude 45.5, longitude -73.6 and radius 10 give
        /// "locations?panelId=7&amp;lat=45.5&amp;lng=-73.6&amp;radius=10&amp;filter=True" after the
        /// panel api prefix.
        /// </summary>
        public static IHttpRequest GetLocations(string panelId, double latitude, double longitude, int radius)
        {
            return RequestPanel().Get().
                RestContext(CreatePanelRestContext("locations", new Dictionary<string, object>
                {
                    {"panelId", panelId},
                    {"lat", latitude},
                    {"lng", longitude},
                    {"radius", radius},
                    {"filter", true},
                })).Build();
        }

        public static IHttpRequest GetSurveyList(string panelId)
        {
            return RequestPanel().Get().
                RestContext(CreatePanelRestContext("locationsurveys/" + panelId, new Dictionary<string, object>{})).Build();
        }

        /// <summary>
        /// Passes the sync time string through as given. CheckLocationActionsUpdateStatus instead
        /// formats a DateTime with MobileUtils.DateTimeToUtcString. In both cases the value is
        /// URL-encoded as a query value.
        /// </summary>
        public static IHttpRequest CheckLocationsUpdateStatus(string panelId, string lastSyncDateTimeString)
        {
            return RequestPanel().Get().
                RestContext(CreatePanelRestContext("status/locations/" + panelId, new Dictionary<string, object>
                {
                    {"lastSyncDateTime", lastSyncDateTimeString},
                })).Build();
        }

        public static IHttpRequest CheckLocationActionsUpdateStatus(string surveyId, DateTime lastSyncDateTime)
        {
            return RequestPanel().Get().
                RestContext(CreatePanelRestContext("status/locationactions/" + surveyId, new Dictionary<string, object>
                {
                    {"lastSyncDateTime", MobileUtils.DateTimeToUtcString(lastSyncDateTime)},
                })).Build();
        }

        public static IHttpRequest GetLocationAction(string surveyId)
        {
            return RequestPanel().Get().
                RestContext(CreatePanelRestContext("locationactions/" + surveyId, new Dictionary<string, object>{})).Build();
        }



        /// <summary>
        /// Targets a fixed external host with no rest context, so Init builds the URI as the host
        /// plus one slash. It does not use the panel server and sends no ticket.
        /// </summary>
        public static IHttpRequest PingTest()
        {
            return HttpRequestBuilder.Start().Get().
                ServerUrl("http://www.google.ca").Build();
        }

        /// <summary>
        /// Activate and Login both use Request, so they send no authentication ticket even when one
        /// is stored.
        /// </summary>
        public static IHttpRequest Activate()
        {
            return Request().Get().
                    RestContext(CreatePanelRestContext("activation")).
                    Build();
        }

        /// <summary>
        /// The panel id goes into the path as "login/&lt;panelId&gt;" and the credentials go into
        /// the JSON body.
        /// </summary>
        public static IHttpRequest Login(string panelId, PanelistLoginRequest loginRequest)
        {
            return Request().Post().
                    RestContext(CreatePanelRestContext("login/" + panelId)).
                    JsonContent(JsonConvert.SerializeObject(loginRequest)).
                    Build();
        }

        public static IHttpRequest PanelistInfo(string panelId, PanelistInfoRequest panelistInfoRequest)
        {
            return RequestPanel().Post().
                    RestContext(CreatePanelRestContext("panelistinfo/" + panelId)).
                    JsonContent(JsonConvert.SerializeObject(panelistInfoRequest)).
                    Build();
        }

        /// <summary>
        /// Posts the event logs to "&lt;serverUrl&gt;/api/selfcompletion/v1/eventlog".
        /// </summary>
        public static IHttpRequest UploadEventLogs(string serverUrl, MobileEventLogs mobileEventLogs)
        {
            return RequestSelfComplete(serverUrl).Post().
                RestContext(CreateSelfCompletionContext("eventlog")).
                JsonContent(JsonConvert.SerializeObject(mobileEventLogs)).
                Build();
        }
    }
}
