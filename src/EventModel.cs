using Newtonsoft.Json;

namespace meltetix
{
    /// <summary>
    /// Event a transport belongs to, as listed in the mission's generic data. Dates and times are
    /// kept as the server sends them, like the transport detail's date and times.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class EventModel
    {
        [JsonProperty("idEvent")]
        public int IdEvent { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("fromDate")]
        public string FromDate { get; set; }

        [JsonProperty("fromTime")]
        public string FromTime { get; set; }

        [JsonProperty("toDate")]
        public string ToDate { get; set; }

        [JsonProperty("toTime")]
        public string ToTime { get; set; }
    }
}
