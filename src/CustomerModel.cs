using Newtonsoft.Json;

namespace meltetix
{
    /// <summary>
    /// Customer of a transport, as listed in the mission's generic data.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CustomerModel
    {
        [JsonProperty("idCustomer")]
        public int IdCustomer { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("nick")]
        public string Nick { get; set; }
    }
}
