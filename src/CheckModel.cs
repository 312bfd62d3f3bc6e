using Newtonsoft.Json;

namespace meltetix
{
    /// <summary>
    /// One item of the vehicle check list.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CheckModel
    {
        [JsonProperty("idCheck")]
        public int IDCheck { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }
    }
}
