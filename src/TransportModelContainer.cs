/*
 * Wraps the list of transports received under the "transportList" key.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace meltetix
{
    public class TransportModelContainer
    {

        [JsonProperty("transportList")]
        public List<TransportModel> TransportModelList { get; set; }
    }
}
