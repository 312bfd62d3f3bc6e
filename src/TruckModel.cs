using Newtonsoft.Json;

namespace meltetix
{
    /// <summary>
    /// A truck as returned by the server; position, date and time are optional.
    /// </summary>
    public class TruckModel
    {
        [JsonProperty("idTruck")]
        public int IdTruck { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("plate")]
        public string Plate { get; set; }

        [JsonProperty("color")]
        public string Color { get; set; }

        [JsonProperty("note")]
        public string Note { get; set; }

        [JsonProperty("lat")]
        public double? Latitude { get; set; }

        [JsonProperty("lon")]
        public double? Longitude { get; set; }

        [JsonProperty("time")]
        public int? Time { get; set; }

        [JsonProperty("date")]
        public int? Date { get; set; }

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

        /// <summary>
        /// Gets a value indicating whether this instance has position.
        /// Determina si el camion tiene una posicion asignada
        /// </summary>
        /// <value><c>true</c> if this instance has position; otherwise, <c>false</c>.</value>
        [JsonIgnore]
        public bool PositionAvailable { get { return (Latitude.HasValue && Longitude.HasValue);} }    

        /// <summary>
        /// Parseo para el formato de salida de la matricula
        /// </summary>
        [JsonIgnore]
        public string PlateOut { 
            // Splits the plate into the first two characters, the middle and the last two, for
            // example "AB123CD" becomes "AB 123 CD".
            get {
                // Plates shorter than seven characters, or a null plate, give an empty string
                // rather than a partial format.
                if (Plate == null || Plate.Length < 7) {
                    return "";
                }
                return Plate.Substring(0, 2) + " " + Plate.Substring(2, Plate.Length - 4) + " " + Plate.Substring(Plate.Length - 2);
            }
        }

        //Modelo creado para adaptar el modelo a la tabla
        [JsonIgnore]
        public bool? IsDrivingTruck { get; set; }
    }
}
