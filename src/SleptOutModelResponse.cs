/*
 * Server reply to a slept-out request: a message text and an integer status code.
 */
using Newtonsoft.Json;

namespace meltetix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class SleptOutModelResponse
    {
    	[JsonProperty("message")]
    	public string Message { get; set; }

    	[JsonProperty("status")]
    	public int Status { get; set; }
    }
}
