/*
 * Receives the server's reply to a state update as a message text and a numeric code.
 */
using Newtonsoft.Json;

namespace meltetix
{
    public class TransportDetailStateUpdateResponse
    {
        public TransportDetailStateUpdateResponse()
        {
        }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("code")]
        public int Code { get; set; }
    }
}
