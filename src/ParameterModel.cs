/*
 * Server parameters: an API version string and the container holding the list of states.
 */
using Newtonsoft.Json;

namespace meltetix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ParameterModel
    {
        [JsonProperty("apiVersion")]
        public string ApiVersion { get; set; }

        [JsonProperty("stateModel")]
        public StateModelContainer StateContainer { get; set; }
    }
}
