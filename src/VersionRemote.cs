/*
 * Fetches version information and returns it as a VersionModel inside an Outcome. It builds a POST
 * with a token header and an app_id header chosen by runtime platform, sends it through the Client
 * given at construction, and deserializes the body only when the status is exactly 200. Failures
 * are caught and returned as ParameterException values rather than thrown.
 */
using System;
using System.Net.Http;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace meltetix
{
    public class VersionRemote : IVersionDataService
    {
        private readonly static string source = "VERSION REMOTE";
        private readonly static string versionResource = ClientConstants.Version.Resource.ResourcePath;
        /// <summary>
        /// Only 200 counts as success: a 204 reply, for example, is handled as an error.
        /// </summary>
        private readonly static int versionSuccessCode = 200;

        private Client _client;

        public VersionRemote(Client client)
        {
            _client = client;
        }

        public async Task<Outcome<VersionModel, ParameterException>> GetVersionData()
        {
            try
            {

                HttpMethod getVersionHttpMethod = HttpMethod.Post;
                // The resource path is left empty, so no segment is added to the request.
                string getVersionResourcePath = "";
                Dictionary<String, String> getVersionHttpHeaders = new Dictionary<string, string>();
                // The token header is sent with every version request, whatever the platform.
                getVersionHttpHeaders.Add("token", "YOUR_VERSION_SERVICE_TOKEN");
                // This is an exact string comparison, so only "iOS" gets the iOS app id. Any other
                // platform value takes the else branch.
                if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
                {
                    getVersionHttpHeaders.Add("app_id", "IOS_YOUR_APP_ID");
                }
                else
                {
                    getVersionHttpHeaders.Add("app_id", "AND_YOUR_APP_ID");
                }
                _client.PrepareRequest(getVersionHttpMethod, getVersionResourcePath, null, getVersionHttpHeaders);

                // SendRequest sends what PrepareRequest has just set on the client, so the two
                // calls stay in this order.
                var httpResponseMessage = await _client.SendRequest();
                var statusCode = (int)httpResponseMessage.StatusCode;

                if (httpResponseMessage.IsSuccessStatusCode && statusCode == versionSuccessCode)
                {
                    var versionContent = await httpResponseMessage.Content.ReadAsStringAsync();
                    var versionResponse = JsonConvert.DeserializeObject<VersionModel>(versionContent);
                    return new Outcome<VersionModel, ParameterException>(versionResponse);
                }
                else
                {
                    // Unlike UserRemote, the message here is the HTTP reason phrase, and the body
                    // is never read on failure.
                    throw new RemoteException(statusCode, httpResponseMessage.ReasonPhrase);
                }
            }
            catch (HttpRequestException)
            {
                InternetConnectionException internetException = new InternetConnectionException(GenericExceptionErrors.DeviceInternetConnectionErrorMessage);
                // No Types value is passed here, unlike in the other catches, and the message is
                // the generic no-connection title plus text.
                return new Outcome<VersionModel, ParameterException>(new ParameterException(GenericExceptionErrors.DeviceInternetConnectionErrorTitle + internetException.Message, internetException));
            }
            catch (RemoteException ex)
            {
                // ParameterException.FromRemoteException maps the status code and reason phrase.
                return new Outcome<VersionModel, ParameterException>(ParameterException.FromRemoteException(ex));
            }
            catch (NullReferenceException ex)
            {
                // Null references and bad JSON are both reported as invalidData.
                return new Outcome<VersionModel, ParameterException>(new ParameterException(ParameterException.Types.invalidData, ex.Message));
            }
            catch (JsonException ex)
            {
                return new Outcome<VersionModel, ParameterException>(new ParameterException(ParameterException.Types.invalidData, ex.Message));
            }
            catch (Exception ex)
            {
                // Anything not caught above becomes a generic ParameterException that keeps only
                // the message.
                return new Outcome<VersionModel, ParameterException>(new ParameterException(ParameterException.Types.generic, ex.Message));
            }
        }

    }
}
