/*
 * Holds the server's reply to an add-report call: a message text and an integer status code.
 */
using Newtonsoft.Json;

namespace meltetix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class AddReportsModelResponse
    {
    	[JsonProperty("message")]
    	public string Message { get; set; }

    	[JsonProperty("status")]
    	public int Status { get; set; }
    }
}
