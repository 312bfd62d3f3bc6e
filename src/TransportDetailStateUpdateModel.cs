/*
 * Body for sending a state change of a transport detail. It is built through its only constructor
 * from the detail id, state, optional sub-state, user id and date and time strings. Position,
 * timestamp and offline flag are not constructor arguments and must be set afterwards.
 */
using Newtonsoft.Json;

namespace meltetix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class TransportDetailStateUpdateModel
    {
        [JsonProperty("idTransportDetail")]
        public int IdTransportDetail { get; set; }

        [JsonProperty("idState")]
        public int IdState { get; set; }

        [JsonProperty("idSubState")]
        public int? IdSubState { get; set; }

        [JsonProperty("idUser")]
        public int IdUser { get; set; }

        /// <summary>
        /// Left null by the constructor, together with Longitude, and they stay null unless
        /// assigned.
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
        /// Non-nullable, so it stays 0 unless set; Offline likewise stays false.
        /// </summary>
        [JsonProperty("timestamp")]
        public long Timestamp { get; set; }
        
        [JsonProperty("offline")]
        public bool Offline { get; set; }

        public TransportDetailStateUpdateModel(int idTransportDetial, int idState, int? idSubState, int idUser,
                                               string date, string time)
        {
            IdTransportDetail = idTransportDetial;
            IdState = idState;
            IdSubState = idSubState;
            IdUser = idUser;
            Date = date;
            Time = time;
        }
    }
}
