using Newtonsoft.Json;

namespace meltetix
{
    /// <summary>
    /// Employee linked to the logged-in user, as the employee resource returns it.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class EmployeeModel
    {
        [JsonProperty("idEmployee")]
        public int IdEmployee { get; set; }

        [JsonProperty("fullName")]
        public string FullName { get; set; }
    }
}
