using Newtonsoft.Json;

namespace meltetix
{
    /// <summary>
    /// Device information sent for the logged-in user.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class DeviceDataModel
    {
        [JsonProperty("info")]
        public string Info { get; set; }

        [JsonProperty("idDevice")]
        public string IdDevice { get; set; }

        [JsonProperty("idUser")]
        public int IdUser { get; set; }
    }
}
