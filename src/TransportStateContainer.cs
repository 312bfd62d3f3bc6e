/*
 * Wraps the list of transport states received under the "transportStateList" key.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace meltetix
{
    public class TransportStateContainer
    {

        [JsonProperty("transportStateList")]
        public List<TransportStateModel> TransportStateModelList { get; set; }
    }
}
