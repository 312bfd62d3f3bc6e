/*
 * Upload metadata for a transport detail's media; only the detail id and the note are serialized.
 */
using Newtonsoft.Json;

namespace meltetix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class TransportDetailMediaUploadModel
    {
        [JsonProperty("idTransportDetail")]
        public int IdTransportDetail { get; set; }

        [JsonProperty("note")]
        public string Note { get; set; }

        /// <summary>
        /// JsonIgnore keeps the local file path out of the JSON body.
        /// </summary>
        [JsonIgnore]
        public string MediaPath { get; set; }
    }
}
