/*
 * Adds transport data, under "transportData", to the inherited base request.
 */
using Newtonsoft.Json;

namespace meltetix
{
    public class TransportModelRequest : BaseActionModelRequest
    {
        [JsonProperty("transportData")]
        public TransportDataModel Data;
    }
}
