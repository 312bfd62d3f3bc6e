/*
 * Maps one transport detail record from JSON. It holds ids linking it to a transport, a location,
 * trucks, staff, a supplier and a warehouse, plus the imperative time windows, the planned date
 * and times, its current state, and stock and document flags. Most numbers are nullable, so absent
 * values stay null, while dates and times arrive as strings. Two computed, JSON-ignored properties
 * turn Type into EN_TRANSPORT_TYPE and look up the state code for IdState through SessionManager.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace meltetix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class TransportDetailModel
    {
        [JsonProperty("duration")]
        public int? Duration { get; set; }

        [JsonProperty("idTransportDetail")]
        public int IdTransportDetail { get; set; }

        [JsonProperty("idTransportDetailGroup")]
        public int? IdTransportDetailGroup { get; set; }

        [JsonProperty("groupOrder")]
        public int? GroupOrder { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }
        
        [JsonProperty("idTransport")]
        public int IdTransport { get; set; }

        [JsonProperty("idLocation")]
        public int IdLocation { get; set; }

        /// <summary>
        /// Three separate truck slots, any of which may be null.
        /// </summary>
        [JsonProperty("idTruck0")]
        public int? IdTruck0 { get; set; }

        [JsonProperty("idTruck1")]
        public int? IdTruck1 { get; set; }

        [JsonProperty("idTruck2")]
        public int? IdTruck2 { get; set; }

        [JsonProperty("idEmployee")]
        public int? IdEmployee { get; set; }

        [JsonProperty("idSupplier")]
        public int? IdSupplier { get; set; }

        [JsonProperty("typology")]
        public string Typology { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("notice")]
        public int? Notice { get; set; }

        /// <summary>
        /// The imperative constraints are nullable integers, unlike Date, FromTime and ToTime
        /// below, which are strings.
        /// </summary>
        [JsonProperty("imperativeSignature")]
        public int? ImperativeSignature { get; set; }

        [JsonProperty("imperativeDateMin")]
        public int? ImperativeDateMin { get; set; }

        [JsonProperty("imperativeDateMax")]
        public int? ImperativeDateMax { get; set; }

        [JsonProperty("imperativeFromTimeMin")]
        public int? ImperativeFromTimeMin { get; set; }

        [JsonProperty("imperativeFromTimeMax")]
        public int? ImperativeFromTimeMax { get; set; }

        [JsonProperty("imperativeToTimeMin")]
        public int? ImperativeToTimeMin { get; set; }

        [JsonProperty("imperativeToTimeMax")]
        public int? ImperativeToTimeMax { get; set; }

        /// <summary>
        /// Date and times are stored as the raw strings received, not parsed.
        /// </summary>
        [JsonProperty("date")]
        public string Date { get; set; }

        [JsonProperty("fromTime")]
        public string FromTime { get; set; }

        [JsonProperty("toTime")]
        public string ToTime { get; set; }

        [JsonProperty("duration2")]
        public int? Duration2 { get; set; }

        [JsonProperty("note")]
        public string Note { get; set; }

        [JsonProperty("tag")]
        public string Tag { get; set; }

        [JsonProperty("idState")]
        public int? IdState { get; set; }

        [JsonProperty("idSubState")]
        public int? IdSubState { get; set; }

        [JsonProperty("stateDate")]
        public string StateDate { get; set; }

        [JsonProperty("stateTime")]
        public string StateTime { get; set; }

        /// <summary>
        /// InStock and FromStock are nullable integers rather than booleans.
        /// </summary>
        [JsonProperty("inStock")]
        public int? InStock { get; set; }

        [JsonProperty("fromStock")]
        public int? FromStock { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("travelDistance")]
        public double? TravelDistance { get; set; }

        [JsonProperty("travelTime")]
        public double? TravelTime { get; set; }

        [JsonProperty("idWarehouse")]
        public int? IdWarehouse { get; set; }

        /// <summary>
        /// Non-nullable, so a missing key deserializes as false.
        /// </summary>
        [JsonProperty("requireDdt")]
        public bool RequireDdt { get; set; }

        /// <summary>
        /// Stays null when the key is missing; no empty list is created.
        /// </summary>
        [JsonProperty("requiredFeatures")]
        public List<string> RequiredFeatures { get; set; }

        #region Public methods
        [JsonIgnore]
        public EN_TRANSPORT_TYPE TYPE
        {
            // A null Type returns NULL directly without calling ToEnum; any other value goes to
            // ToEnum with NULL as the fallback value.
            get { return Type == null ? EN_TRANSPORT_TYPE.NULL : Type.ToEnum(EN_TRANSPORT_TYPE.NULL); }
        }

        [JsonIgnore]
        public EN_TRANSPORT_STATE? STATE
        {
            // Asks SessionManager for the state code of IdState on every read, so the result
            // follows whatever state data SessionManager holds at that moment; a null IdState is
            // passed on as is.
            get { return SessionManager.GetStateCode(IdState); }
        }
        #endregion
    }
}
