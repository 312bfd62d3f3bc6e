/*
 * Holds the transport id that TransportModelRequest sends under "transportData".
 */
using Newtonsoft.Json;

namespace meltetix
{
    public class TransportDataModel
    {

        [JsonProperty("idTransport")]
        public int IDTransport { get; set; }

    }
}
