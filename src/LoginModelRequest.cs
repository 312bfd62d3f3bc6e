/*
 * Login request body that adds the username to what BaseActionModelRequest carries.
 */
using Newtonsoft.Json;

namespace meltetix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class LoginModelRequest : BaseActionModelRequest
    {
        [JsonProperty("username")]
        public string UserName { get; set; }
    }
}
