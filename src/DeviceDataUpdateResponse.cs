using Newtonsoft.Json;

namespace meltetix
{
    /// <summary>
    /// Reply to a device information update.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class DeviceDataUpdateResponse
    {
        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("status")]
        public int Status { get; set; }
    }
}
