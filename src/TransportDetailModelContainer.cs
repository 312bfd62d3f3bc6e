/*
 * Wraps the "transportDetails" array into a list of TransportDetailModel, the same element type
 * MissionModel uses.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace meltetix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class TransportDetailModelContainer
    {
        [JsonProperty("transportDetails")]
        public List<TransportDetailModel> TransportDetails { get; set; }
    }
}
