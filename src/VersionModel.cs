/*
 * Maps the server's version-check reply and derives a boolean Mandatory from the raw mandatory_upd
 * text.
 */
using System;
using Newtonsoft.Json;

namespace meltetix
{

    public class VersionModel
    {
        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("build")]
        public int  Build { get; set; }

        [JsonProperty("os")]
        public string OS { get; set; }

        [JsonProperty("date")]
        public string Date { get; set; }

        [JsonProperty("mandatory_upd")]
        public string mandatory_upd { get; set; }

        [JsonProperty("message_upd")]
        public string  Message{ get; set; }

        [JsonProperty("url_upd")]
        public string Url { get; set; }

        public bool Mandatory
        {
            get
            {
                if (string.IsNullOrEmpty(mandatory_upd))
                    return false;

                // Only the exact text "1" counts as true; "0", "true", " 1" or a missing value all
                // give false.
                return mandatory_upd == "1" ? true : false;
            }
        }
    }
}
