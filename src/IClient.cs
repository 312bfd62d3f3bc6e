/*
 * Declares an HTTP client used in two steps. One of the Prepare methods describes a request by its
 * method, resource path and headers, and a Send method returns the raw HttpResponseMessage.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace meltetix
{
    /// <summary>
    /// Prepares one request at a time and sends it.
    /// </summary>
    public interface IClient
    {
        /// <summary>
        /// The PrepareRequest overloads differ only in the body: none, a list, a single object, or
        /// a string dictionary payload.
        /// </summary>
        void PrepareRequest(HttpMethod method, string urlResource, Dictionary<string, string> headerParams);
        void PrepareRequest(HttpMethod method, string urlResource, Dictionary<string, string> headerParams, List<object> body);
        void PrepareRequest(HttpMethod method, string urlResource, Dictionary<string, string> headerParams, object body);
        void PrepareRequest(HttpMethod method, string urlResource, Dictionary<string, string> headerParams, Dictionary<string, string> payload);
        void PrepareMediaRequest(HttpMethod method, string urlResource, Dictionary<string, string> headerParams, TransportDetailMediaUploadModel body);
        Task<HttpResponseMessage> SendRequest();
        Task<HttpResponseMessage> SendLargeContentRequest();
    }
}
