/*
 * Wraps the "states" array, the list of StateModel entries carried inside ParameterModel.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace meltetix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class StateModelContainer
    {
        [JsonProperty("states")]
        public List<StateModel> States { get; set; }
    }
}
