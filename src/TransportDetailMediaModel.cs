/*
 * Describes one media item attached to a transport detail, linked by IdTransportDetail, with the
 * media name under the "media" key and a note.
 */
using Newtonsoft.Json;

namespace meltetix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class TransportDetailMediaModel
    {
        [JsonProperty("idTransportDetailMedia")]
        public int IdTransportDetailMedia { get; set; }

        [JsonProperty("idTransportDetail")]
        public int IdTransportDetail { get; set; }

        [JsonProperty("media")]
        public string MediaName { get; set; }

        [JsonProperty("note")]
        public string Note { get; set; }
    }
}
