/*
 * Outer wrapper whose "parameters" key holds the ParameterModel.
 */
using Newtonsoft.Json;

namespace meltetix
{
	[JsonObject(MemberSerialization.OptIn)]
	public class ParameterModelContainer
    {
        [JsonProperty("parameters")] 
        public ParameterModel Parameters { get; set; }
    }
}
