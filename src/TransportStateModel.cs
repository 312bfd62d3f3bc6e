/*
 * Maps one entry of a transport's state history as the server returns it. It holds the state id,
 * the user's id and username, and the date and time kept as strings.
 */
using Newtonsoft.Json;

namespace meltetix
{
    public class TransportStateModel
    {

        /// <summary>
        /// The JSON keys differ from the property names: "idTransportState" fills
        /// IdTransportDetailState, and "idTransport" fills IdTransportDetail.
        /// </summary>
        [JsonProperty("idTransportState")]
        public int IdTransportDetailState { get; set; }   

        [JsonProperty("idTransport")]
        public int IdTransportDetail { get; set; }

        [JsonProperty("idState")]
        public int IdState { get; set; }

        [JsonProperty("date")]
        public string Date { get; set; }

        [JsonProperty("time")]
        public string Time { get; set; }

        [JsonProperty("createdAt")]
        public int? CreatedAt { get; set; }

        [JsonProperty("updatedAt")]
        public int? UpdatedAt { get; set; }

        /// <summary>
        /// Non-nullable, so a JSON null for "user_id" makes deserialization throw.
        /// </summary>
        [JsonProperty("user_id")]
        public int UserId { get; set; }

        [JsonProperty("user_username")]
        public string UserUsername { get; set; }

        [JsonProperty("free1")]
        public int? Free1 { get; set; }

        [JsonProperty("free2")]
        public string Free2 { get; set; }

        [JsonProperty("free3")]
        public string Free3 { get; set; }
    }
}
