/*
 * Wraps the list of trucks received under the "trucks" key.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace meltetix
{
    public class TruckModelContainer
    {
        [JsonProperty("trucks")]
        public List<TruckModel> Trucks { get; set; }
    }
}
