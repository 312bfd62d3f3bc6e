/*
 * Mirrors one transport record from the server for Newtonsoft.Json, using mostly nullable numbers
 * and raw strings; the nullable properties accept JSON null. The package detail arrives as JSON
 * text inside the record. The PackagesDetail property turns it into PackageDetail objects only
 * when read, and it is left out of serialization.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace meltetix
{
    public class TransportModel
    {

        /// <summary>
        /// Non-nullable, unlike most ids here, so the JSON must carry a number; a null value makes
        /// deserialization throw.
        /// </summary>
        [JsonProperty("idTransport")]
        public int IdTransport { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("idCustomer")]
        public int IdCustomer { get; set; }

        [JsonProperty("idEvent")]
        public string IdEvent { get; set; }

        [JsonProperty("idSupplier")]
        public int? IdSupplier { get; set; }

        [JsonProperty("idTruckTypology")]
        public string IdTruckTypology { get; set; }

        /// <summary>
        /// Complete through Night are kept as strings exactly as received; no conversion to other
        /// types is done in this class.
        /// </summary>
        [JsonProperty("complete")]
        public string Complete { get; set; }

        [JsonProperty("backtrip")]
        public string Backtrip { get; set; }

        [JsonProperty("holiday")]
        public string Holiday { get; set; }

        [JsonProperty("notice")]
        public string Notice { get; set; }

        [JsonProperty("rental")]
        public string Rental { get; set; }

        [JsonProperty("wait")]
        public string Wait { get; set; }

        [JsonProperty("taillift")]
        public string Taillift { get; set; }

        [JsonProperty("night")]
        public string Night { get; set; }

        [JsonProperty("packages")]
        public int? Packages { get; set; }

        /// <summary>
        /// Raw JSON text of the package list; this is what is serialized back, since PackagesDetail
        /// is ignored.
        /// </summary>
        [JsonProperty("packagesDetail")]
        public string PackagesDetailString { get; set; }

        [JsonProperty("hidePackages")]
        public int? HidePackages { get; set; }

        [JsonProperty("linearm")]
        public double? LinearM { get; set; }

        [JsonProperty("squarem")]
        public double? SquareM { get; set; }

        [JsonProperty("weight")]
        public double? Weight { get; set; }

        [JsonProperty("amount1")]
        public string Amount1 { get; set; }

        [JsonProperty("amount2")]
        public string Amount2 { get; set; }

        [JsonProperty("amount3")]
        public string Amount3 { get; set; }

        [JsonProperty("amount4")]
        public string Amount4 { get; set; }

        [JsonProperty("rebate1")]
        public string Rebate1 { get; set; }

        [JsonProperty("orderRef")]
        public string OrderRef { get; set; }

        [JsonProperty("quoteRef")]
        public string QuoteRef { get; set; }

        [JsonProperty("idList")]
        public int? IdList { get; set; }

        [JsonProperty("idList2")]
        public int? IdList2 { get; set; }

        [JsonProperty("confirmed")]
        public int? Confirmed { get; set; }

        [JsonProperty("origin")]
        public string Origin { get; set; }

        [JsonProperty("note")]
        public string Note { get; set; }

        [JsonProperty("note2")]
        public string Note2 { get; set; }

        [JsonProperty("tag")]
        public string Tag { get; set; }

        [JsonProperty("idState")]
        public int? IdState { get; set; }

        [JsonProperty("idSubState")]
        public int? IdSubState { get; set; }

        /// <summary>
        /// StateDate, StateTime, CreatedAt and UpdatedAt are plain integers; no date conversion
        /// happens in this class.
        /// </summary>
        [JsonProperty("stateDate")]
        public int? StateDate { get; set; }

        [JsonProperty("stateTime")]
        public int? StateTime { get; set; }

        [JsonProperty("idTransportRelated")]
        public int? IdTransportRelated { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("createdAt")]
        public int? CreatedAt { get; set; }

        [JsonProperty("updatedAt")]
        public int? UpdatedAt { get; set; }

        [JsonProperty("updatedBy")]
        public int? UpdatedBy { get; set; }

        [JsonProperty("free1")]
        public int? Free1 { get; set; }

        [JsonProperty("free2")]
        public string Free2 { get; set; }

        [JsonProperty("free3")]
        public string Free3 { get; set; }

        [JsonProperty("idTruck")]
        public int? IdTruck { get; set; }

        /// <summary>
        /// Metodo para deserializar los paquetes
        /// </summary>
        [JsonIgnore]
        public List<PackageDetail> PackagesDetail
        {
            // Deserializes on every read, so each access returns a new list, and edits to it are
            // not written back to PackagesDetailString.
            get
            {
                if (!string.IsNullOrEmpty(PackagesDetailString)) {
                    // Malformed text, or JSON that is not an array, makes Newtonsoft.Json throw
                    // from this getter.
                    return JsonConvert.DeserializeObject<List<PackageDetail>>(PackagesDetailString);
                }
                // Null or empty text gives an empty list, never null.
                return new List<PackageDetail>();
            }
        }
    }
}
