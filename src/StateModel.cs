/*
 * Describes one state from the server's state list, with code, description, color, info text and
 * an optional sub-state id.
 */
using Newtonsoft.Json;

namespace meltetix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class StateModel
    {
        [JsonProperty("idState")]
        public int IdState { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("color")]
        public string Color { get; set; }

        [JsonProperty("info")]
        public string Info { get; set; }

        [JsonProperty("idSubState")]
        public int? IdSubState { get; set; }
        
        /// <summary>
        /// Not read from JSON; it stays -1 until other code assigns it.
        /// </summary>
        [JsonIgnore]
        public int Order { get; set; } = -1;

        [JsonIgnore]
        public EN_TRANSPORT_STATE? CODE
        {
            // Null when Code is null; otherwise ToEnum gets EN_TRANSPORT_STATE.NULL as its
            // fallback value. TYPE below works the same way on Info.
            get { return Code?.ToEnum(EN_TRANSPORT_STATE.NULL); }
        }

        [JsonIgnore]
        public EN_TRANSPORT_STATE_TYPE? TYPE
        {
            get { return Info?.ToEnum(EN_TRANSPORT_STATE_TYPE.NULL); }
        }
    }
}
