/*
 * Reply to a mission-data reset call, holding three result strings as they arrive from the server.
 */
using Newtonsoft.Json;

namespace meltetix
{
	[JsonObject(MemberSerialization.OptIn)]
	public class ResetServerMissionDataResponse
	{
		[JsonProperty("result1")]
        public string Result1 { get; set; }

		[JsonProperty("result2")]
        public string Result2 { get; set; }

		[JsonProperty("result3")]
        public string Result3 { get; set; }
	}
}
