/*
 * Describes removing a state from one transport detail, with the user, an optional sub-state and
 * the moment of the change, serialized under the keys shown.
 */
using Newtonsoft.Json;

namespace meltetix
{
    public class TransportDetailStateRemoveModel
    {
        /// <summary>
        /// Latitude, Longitude, Timestamp and Offline are not set here and stay null, null, 0 and
        /// false until assigned; a null idSubState is written as JSON null.
        /// </summary>
        public TransportDetailStateRemoveModel(int idTransportDetail, int idState, int? idSubState, int idUser, string date, string time)
        {
            IdTransportDetail = idTransportDetail;
            IdState = idState;
            IdSubState = idSubState;
            IdUser = idUser;
            Date = date;
            Time = time;
        }

        [JsonProperty("idTransportDetail")]
        public int IdTransportDetail { get; set; }

        [JsonProperty("idState")]
        public int IdState { get; set; }

        [JsonProperty("idSubState")]
        public int? IdSubState { get; set; }

        [JsonProperty("idUser")]
        public int IdUser { get; set; }

        [JsonProperty("lat")]
        public string Latitude { get; set; }

        [JsonProperty("lon")]
        public string Longitude { get; set; }

        [JsonProperty("date")]
        public string Date { get; set; }

        [JsonProperty("time")]
        public string Time { get; set; }

        [JsonProperty("timestamp")]
        public long Timestamp { get; set; }

        [JsonProperty("offline")]
        public bool Offline { get; set; }
    }
}
