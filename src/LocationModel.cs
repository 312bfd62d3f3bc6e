/*
 * Maps a location record from JSON with its address parts, contacts, coordinates, integer
 * timestamps and three free fields. Opt-in serialization means only members tagged with
 * JsonProperty are read or written. FullAddress joins the address parts into one display line and
 * is kept out of JSON.
 */
using Newtonsoft.Json;

namespace meltetix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class LocationModel
    {
        [JsonProperty("idLocation")]
        public int IdLocation { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("nick")]
        public string Nick { get; set; }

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

        /// <summary>
        /// Nullable, so a missing or null lat or lon stays null instead of becoming 0.
        /// </summary>
        [JsonProperty("lat")]
        public double? Latitude { get; set; }

        [JsonProperty("lon")]
        public double? Longitude { get; set; }

        [JsonProperty("color")]
        public string Color { get; set; }

        [JsonProperty("note")]
        public string Note { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("createdAt")]
        public int? CreatedAt { get; set; }

        [JsonProperty("updatedAt")]
        public int? UpdatedAt { get; set; }

        [JsonProperty("free1")]
        public int? Free1 { get; set; }

        [JsonProperty("free2")]
        public string Free2 { get; set; }

        [JsonProperty("free3")]
        public string Free3 { get; set; }

        [JsonIgnore]
        public string FullAddress
        {
            get
            {
                // Address always comes first, and string concatenation turns a null Address into
                // empty text; each later part is added only when non-empty, with Province in
                // parentheses. Example: Address "Via Roma 1", Zip "00100", City "Rome", Province
                // "RM", Country "IT" gives "Via Roma 1, 00100, Rome (RM), IT". With only City set,
                // the result is ", Rome".
                return Address + (string.IsNullOrEmpty(Zip) ? "" : ", " + Zip)
                               + (string.IsNullOrEmpty(City) ? "" : ", " + City)
                               + (string.IsNullOrEmpty(Province) ? "" : " (" + Province + ")")
                               + (string.IsNullOrEmpty(Country) ? "" : ", " + Country);
            }
        }
    }
}
