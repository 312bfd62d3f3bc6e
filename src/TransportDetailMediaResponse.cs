/*
 * Reply to a media upload, holding the returned path string.
 */
using Newtonsoft.Json;

namespace meltetix
{
	[JsonObject(MemberSerialization.OptIn)]
	public class TransportDetailMediaResponse
	{
		[JsonProperty("path")]
		public string Path { get; set; }
	}
}
