/*
 * Maps a supplier record from JSON with its identity, postal address, contact channels, display
 * and status text, integer creation and update times and three free fields. It mirrors
 * LocationModel's fields, but has no coordinates, no nickname and no FullAddress helper. Opt-in
 * serialization reads and writes only the tagged properties.
 */
using Newtonsoft.Json;

namespace meltetix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class SupplierModel
    {
        [JsonProperty("idSupplier")]
        public int IdSupplier { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("address")]
        public string Address { get; set; }

        [JsonProperty("zip")]
        public string Zip { get; set; }

        [JsonProperty("city")]
        public string City { get; set; }

        [JsonProperty("province")]
        public string Province { get; set; }

        [JsonProperty("country")]
        public string Country { get; set; }

        [JsonProperty("phone1")]
        public string Phone1 { get; set; }

        [JsonProperty("phone2")]
        public string Phone2 { get; set; }

        [JsonProperty("phone3")]
        public string Phone3 { get; set; }

        [JsonProperty("email1")]
        public string Email1 { get; set; }

        [JsonProperty("email2")]
        public string Email2 { get; set; }

        [JsonProperty("email3")]
        public string Email3 { get; set; }

        [JsonProperty("media")]
        public string Media { get; set; }

        [JsonProperty("color")]
        public string Color { get; set; }

        [JsonProperty("note")]
        public string Note { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        /// <summary>
        /// Nullable integers, so a missing or null timestamp stays null rather than 0.
        /// </summary>
        [JsonProperty("createdAt")]
        public int? CreatedAt { get; set; }

        [JsonProperty("updatedAt")]
        public int? UpdatedAt { get; set; }

        /// <summary>
        /// Free1 is an integer while Free2 and Free3 are strings, as in LocationModel.
        /// </summary>
        [JsonProperty("free1")]
        public int? Free1 { get; set; }

        [JsonProperty("free2")]
        public string Free2 { get; set; }

        [JsonProperty("free3")]
        public string Free3 { get; set; }
    }
}
