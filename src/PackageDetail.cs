/*
 * Package size and weight read from one-letter JSON keys; each value is nullable, so absent ones
 * stay null.
 */
using Newtonsoft.Json;

namespace meltetix
{
	[JsonObject(MemberSerialization.OptIn)]
	public class PackageDetail
	{
		[JsonProperty("w")]
		public double? Width { get; set; }

		[JsonProperty("l")]
		public double? Length { get; set; }

		[JsonProperty("h")]
		public double? Height { get; set; }

		[JsonProperty("p")]
		public double? Kg { get; set; }
	}
}
