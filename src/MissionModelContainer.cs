/*
 * Outer wrapper whose "mission" key holds the MissionData payload.
 */
using Newtonsoft.Json;

namespace meltetix
{
	[JsonObject(MemberSerialization.OptIn)]
	public class MissionModelContainer
    {
        [JsonProperty("mission")] 
        public MissionData Missions { get; set; }
    }
}
