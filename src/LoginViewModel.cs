/*
 * Holds the login credentials; GenerateLoginRequest copies only the user name into a
 * LoginModelRequest.
 */
namespace meltetix
{
    public class LoginViewModel
    {
        public string Username { get; set; }
        public string Password { get; set; }

        public LoginModelRequest GenerateLoginRequest()
        {
            return new LoginModelRequest
            {
                UserName = this.Username
            };
        }

    }
}
