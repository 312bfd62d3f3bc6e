/*
 * Wraps the "suppliers" array returned by the server into a list of SupplierModel.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace meltetix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class SupplierModelContainer
    {
        [JsonProperty("suppliers")]
        public List<SupplierModel> Suppliers { get; set; }
    }
}
