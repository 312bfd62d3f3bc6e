/*
 * Maps the login reply: the user's id, name, email and status, the days left before the password
 * expires, three integer timestamps and the access token.
 */
using Newtonsoft.Json;

namespace meltetix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class LoginModelResponse
    {
        /// <summary>
        /// Non-nullable, so a missing id reads as 0.
        /// </summary>
        [JsonProperty("id")]
        public int IdUser { get; set; }

        [JsonProperty("username")]
        public string Username { get; set; }

        [JsonProperty("password_expiry_days")]
        public int PasswordExpiryDays { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("status")]
        public int Status { get; set; }

        /// <summary>
        /// These three timestamps are nullable integers, not DateTime, so a missing value stays
        /// null.
        /// </summary>
        [JsonProperty("created_at")]
        public int? UserCreatedDate { get; set; }

        [JsonProperty("updated_at")]
        public int? UserUpdatedDate { get; set; }

        [JsonProperty("password_updated_at")]
        public int? PasswordUpdatedDate { get; set; }

        [JsonProperty("access_token")]
        public string AccessToken { get; set; }
    }
}
