using Newtonsoft.Json;

namespace meltetix
{
    /// <summary>
    /// Base of the request models sent to the server.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class BaseActionModelRequest
    {
    }
}
