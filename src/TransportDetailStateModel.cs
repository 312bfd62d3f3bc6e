/*
 * Maps one recorded state of a transport detail. It holds the state and sub-state ids, a position,
 * date and time strings, a timestamp, creation and update times, the user who set it and an
 * offline flag.
 */
using Newtonsoft.Json;

namespace meltetix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class TransportDetailStateModel
    {
        [JsonProperty("idTransportDetailState")]
        public int IdTransportDetailState { get; set; }

        [JsonProperty("idTransportDetail")]
        public int IdTransportDetail { get; set; }

        [JsonProperty("idState")]
        public int IdState { get; set; }

        [JsonProperty("idSubState")]
        public int? IdSubState { get; set; }

        /// <summary>
        /// Latitude and longitude are strings here, unlike LocationModel's nullable doubles.
        /// </summary>
        [JsonProperty("lat")]
        public string Latitude { get; set; }

        [JsonProperty("lon")]
        public string Longitude { get; set; }

        [JsonProperty("date")]
        public string Date { get; set; }

        [JsonProperty("time")]
        public string Time { get; set; }

        /// <summary>
        /// Nullable long, while CreatedAt and UpdatedAt are nullable ints.
        /// </summary>
        [JsonProperty("timestamp")]
        public long? Timestamp { get; set; }

        [JsonProperty("createdAt")]
        public int? CreatedAt { get; set; }

        [JsonProperty("updatedAt")]
        public int? UpdatedAt { get; set; }

        /// <summary>
        /// Plain int, so it reads 0 when the key is absent.
        /// </summary>
        [JsonProperty("user_id")]
        public int UserId { get; set; }

        [JsonProperty("user_username")]
        public string UserUsername { get; set; }
        
        [JsonProperty("offline")]
        public bool Offline { get; set; }
    }
}
