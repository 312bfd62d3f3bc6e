/*
 * Request body for a slept-out entry: user id, optional note and an integer date.
 */
using Newtonsoft.Json;

namespace meltetix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class SleptOutModelRequest : BaseActionModelRequest
    {
        [JsonProperty("idUser")]
        public int? IdUser { get; set; }

        [JsonProperty("note")]
        public string Note { get; set; }

        [JsonProperty("date")]
        public int Date { get; set; }

        public SleptOutModelRequest()
        {
        }

        /// <summary>
        /// The date must already be an integer; the note stays null, and the user id is null when
        /// no user data is loaded.
        /// </summary>
        public SleptOutModelRequest(int dateSleptOut)
        {
            IdUser = SessionManager.Instance.UserData?.IdUser;
            Date = dateSleptOut;
        }
    }
}
