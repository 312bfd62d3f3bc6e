/*
 * Builds the payload that moves one or more transport details to a single state in one request,
 * serialized under the keys shown.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace meltetix
{
    public class TransportDetailStatesUpdateModel
    {
        /// <summary>
        /// Sets only the state, detail ids, employee, date and time; sub-state, position,
        /// timestamp, date range and Offline keep null or false unless assigned afterwards.
        /// </summary>
        public TransportDetailStatesUpdateModel(int idState, List<int> idTransportDetails,
            int idEmployee, string date, string time)
        {
            IdState = idState;
            IdEmployee = idEmployee;
            Date = date;
            // Pads to six characters with leading zeros, so "93000" becomes "093000"; longer text
            // is unchanged, and a null time throws.
            Time = time.PadLeft(6, '0');

            // The caller's list is stored as given, so later changes to it appear in the
            // serialized payload.
            IDTransportDetails = idTransportDetails;
        }

        [JsonProperty("idState")]
        public int IdState { get; set; }

        [JsonProperty("idSubState")]
        public int? IdSubState { get; set; }

        [JsonProperty("idEmployee")]
        public int IdEmployee { get; set; }

        [JsonProperty("idTransportDetails")]
        public List<int> IDTransportDetails { get; set; }

        [JsonProperty("lat")]
        public string Latitude { get; set; }

        [JsonProperty("lon")]
        public string Longitude { get; set; }

        [JsonProperty("date")]
        public string Date { get; set; }

        [JsonProperty("time")]
        public string Time { get; set; }

        [JsonProperty("timestamp")]
        public long? Timestamp { get; set; }

        [JsonProperty("dateStart")]
        public string DateStart { get; set; }

        [JsonProperty("dateEnd")]
        public string DateEnd { get; set; }

        [JsonProperty("offline")]
        public bool Offline { get; set; }
    }
}
