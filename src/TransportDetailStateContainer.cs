/*
 * Wraps the "transportDetailStateList" array into a list of TransportDetailStateModel records.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace meltetix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class TransportDetailStateContainer
    {
        [JsonProperty("transportDetailStateList")]
        public List<TransportDetailStateModel> TransportDetailStateModelList { get; set; }
    }
}
