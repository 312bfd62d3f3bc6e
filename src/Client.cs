/*
 * Wraps one HttpClient and a base URI chosen at construction, and builds requests against that
 * base in two steps. A PrepareRequest or PrepareMediaRequest overload composes an
 * HttpRequestMessage with headers and a JSON, form-encoded or multipart body, and stores it in
 * _request. SendRequest, SendLargeContentRequest or PostRequest then sends it, so a prepare call
 * must come first, and each new prepare replaces the previous request. GetStreamAsync and ParseUrl
 * stand apart: the first reads the base URI itself, and the second adds the logged-in user's id to
 * a resource path.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.IO;
using Newtonsoft.Json;

namespace meltetix
{
    /// <summary>
    /// An instance holds at most one prepared request at a time, kept in _request.
    /// </summary>
    public class Client : IClient
    {
        #region Propiedades

        /// <summary>
        /// Created once per Client and reused for every send.
        /// </summary>
        private HttpClient _client;
        /// <summary>
        /// Fixed at construction; every prepare overload and GetStreamAsync resolve against it.
        /// </summary>
        private readonly Uri _uri;
        /// <summary>
        /// Null until a prepare call succeeds, and overwritten by each later one.
        /// </summary>
        private HttpRequestMessage _request;




        /// <summary>
        /// Url base del servidor
        /// </summary>
        /// <value>The base URL.</value>
        private static string baseUrl { get { return ClientConstants.BaseEndpoint.BaseApi; } }

        private static string baseVersionUrl { get { return ClientConstants.BaseEndpoint.BaseVersionApi; } }

        /// <summary>
        /// Limit in bytes for buffering a whole response body, as SendRequest does; HttpClient
        /// fails the call when a buffered body exceeds it.
        /// </summary>
        private static readonly long bufferSize = ClientConstants.Configuration.DefaultBufferSize;

        #endregion

        #region Constructores


        /// <summary>
        /// versionApi picks which of the two base URLs this instance uses; the default false picks
        /// the main API base.
        /// </summary>
        public Client(bool versionApi = false)
        {
            try
            {
                _client = new HttpClient
                {
                    MaxResponseContentBufferSize = bufferSize
                };

                // The choice is made once, so reaching the other base needs a new Client.
                if (versionApi)
                    _uri = new Uri(baseVersionUrl);
                else
                    _uri = new Uri(baseUrl);

            }
            catch (Exception ex)
            {
                // Exceptions are written to the console and not rethrown, so construction itself
                // never fails.
                Console.WriteLine(ex.ToString());
            }
        }
        #endregion

        #region Metodos
        /// <summary>
        /// Builds a request with no content from the base URI plus urlResource and the given
        /// headers, and stores it for the next send.
        /// </summary>
        public void PrepareRequest(HttpMethod method, string urlResource, Dictionary<string, string>  headerParams)
        {
            // Append is an extension on Uri; the resulting URI is what the send methods and
            // PostRequest use later.
            var uri = _uri.Append(urlResource);
            var request = new HttpRequestMessage(method, uri);

            // A null dictionary means no extra headers.
            if (headerParams != null)
            {
                if (headerParams.Count > 0)
                {
                    foreach (KeyValuePair<string, string> entry in headerParams)
                    {
                        // Headers.Add validates names, so content headers such as Content-Type
                        // cannot be passed here and throw InvalidOperationException.
                        request.Headers.Add(entry.Key, entry.Value);
                    }
                }
            }

            // Assigned last, so a failure above leaves the previously prepared request in place.
            _request = request;
        }

        /// <summary>
        /// Same as the header-only overload but with a JSON body; a list holding 1 and "a" is sent
        /// as [1,"a"].
        /// </summary>
        public void PrepareRequest(HttpMethod method, string urlResource, Dictionary<string, string> headerParams, List<object> body)
        {
            var uri = _uri.Append(urlResource);
            var request = new HttpRequestMessage(method, uri);

            if (headerParams != null)
            {
                if (headerParams.Count > 0)
                {
                    foreach (KeyValuePair<string, string> entry in headerParams)
                    {
                        request.Headers.Add(entry.Key, entry.Value);
                    }
                }
            }

            // StringContent sets the Content-Type header itself, to application/json with UTF-8,
            // which is why it cannot come through headerParams.
            var requestBody = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");

            request.Content = requestBody;

            _request = request;
        }

        /// <summary>
        /// Serializes any object as the JSON body; a null body is sent as the literal text null.
        /// </summary>
        public void PrepareRequest(HttpMethod method, string urlResource, Dictionary<string, string> headerParams, object body)
        {
            var uri = _uri.Append(urlResource);
            var request = new HttpRequestMessage(method, uri);

            // An empty dictionary adds nothing, so no Count check is needed.
            if (headerParams != null)
            {
                foreach (KeyValuePair<string, string> entry in headerParams)
                {
                    request.Headers.Add(entry.Key, entry.Value);
                }
            }
                

            var requestBody = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");

            request.Content = requestBody;

            _request = request;
        }

        /// <summary>
        /// Sends payload as an application/x-www-form-urlencoded body; for example a=1 and b="x y"
        /// become a=1&amp;b=x+y.
        /// </summary>
        public void PrepareRequest(HttpMethod method, string urlResource, Dictionary<string, string> headerParams, Dictionary<string, string> payload)
        {
            var uri = _uri.Append(urlResource);
            var request = new HttpRequestMessage(method, uri);

            if (headerParams != null)
            {
                foreach (KeyValuePair<string, string> entry in headerParams)
                {
                    request.Headers.Add(entry.Key, entry.Value);
                }
            }

            // A null payload throws ArgumentNullException here, before _request is replaced.
            var requestBody = new System.Net.Http.FormUrlEncodedContent(payload);

            request.Content = requestBody;

            _request = request;
        }

        /// <summary>
        /// Builds a multipart upload of one file with the transport detail id and an optional note.
        /// Any failure, such as a missing file, is thrown to the caller, so the previous request is
        /// never sent in its place.
        /// </summary>
        public void PrepareMediaRequest(HttpMethod method, string urlResource, Dictionary<string, string> headerParams, TransportDetailMediaUploadModel body)
        {
            try
            {
                var uri = _uri.Append(urlResource);
                var request = new HttpRequestMessage(method, uri);

                if (headerParams != null)
                {
                    foreach (KeyValuePair<string, string> entry in headerParams)
                    {
                        request.Headers.Add(entry.Key, entry.Value);
                    }
                }

                File.Exists(body.MediaPath);
                // The whole file is read into memory before the request is built.
                var requestBody = new ByteArrayContent(File.ReadAllBytes(body.MediaPath));
                var formDataContent = new MultipartFormDataContent();
                //Seteo formdatacontent
                formDataContent.Add(new StringContent(body.IdTransportDetail.ToString()), "idTransportDetail");
                // The note part is added only when it has text, so an empty note is absent from
                // the form.
                if (!string.IsNullOrEmpty(body.Note))
                {
                    formDataContent.Add(new StringContent(body.Note), "note");
                }
                // The file goes last under the array-style field name, with the bare file name
                // from the path: /storage/img/photo.jpg gives photo.jpg.
                formDataContent.Add(requestBody, "media_upload[]", Path.GetFileName(body.MediaPath));



                request.Content = formDataContent;

                _request = request;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Envía la peticion al servidor
        /// </summary>
        /// <returns></returns>
        public Task<HttpResponseMessage> SendRequest()
        {
            // Waits for the full body, so the buffer limit applies; HttpClient throws if the same
            // HttpRequestMessage is sent twice, so every send needs a fresh prepare.
            return _client.SendAsync(_request, HttpCompletionOption.ResponseContentRead);
        }

        public Task<HttpResponseMessage> PostRequest(Dictionary<string, string> postVars)
        {
            var content = new FormUrlEncodedContent(postVars);
            // Only the URI of the prepared request is reused; its method, headers and content are
            // ignored, and postVars is posted as a form instead.
            return _client.PostAsync(_request.RequestUri, content);
        }

        /// <summary>
        /// Send a large content request
        /// </summary>
        /// <returns>The large content request.</returns>
        public Task<HttpResponseMessage> SendLargeContentRequest()
        {
            // Completes once the headers arrive and leaves the body to be read as a stream by the
            // caller.
            return _client.SendAsync(_request, HttpCompletionOption.ResponseHeadersRead);
        }

        /// <summary>
        /// Gets the stream async from the base uri
        /// </summary>
        /// <returns>The stream async.</returns>
        public Task<Stream> GetStreamAsync()
        {
            // Reads the base URI itself, not any prepared resource, and needs no prepare call.
            return _client.GetStreamAsync(_uri);
        }

        /// <summary>
        /// Parsea la url con el usuario si existe
        /// </summary>
        public static string ParseUrl(string resource) {
            // Appends the user id only when logged in; a resource that already has a query string
            // gets it after "&".
            if (SessionManager.Instance.IsUserLogged)
            {
                // Example with user 5: "orders?page=2" becomes "orders?page=2&id_user=5", and
                // "orders" becomes "orders?id_user=5"; if UserData is null, nothing follows
                // "id_user=".
                resource += (resource.Contains("?") ? "&" : "?") + "id_user=" + SessionManager.Instance.UserData?.IdUser;
            }
            return resource;
        }


        #endregion
    }
}
