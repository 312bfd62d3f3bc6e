/*
 * Copies a login response into an object whose setters are private, so its values change only by
 * building a new UserModel. The nullable date fields of the response become plain ints here.
 */
namespace meltetix
{
    /// <summary>
    /// In memory session of the user that logs in
    /// </summary>
    public class UserModel
    {
        public UserModel(LoginModelResponse loginModel)
        {
            IdUser = loginModel.IdUser;
            Username = loginModel.Username;
            PasswordExpiryDays = loginModel.PasswordExpiryDays;
            Email = loginModel.Email;
            Status = loginModel.Status;
            // The three dates are read with .Value, so a login response missing any of them throws
            // InvalidOperationException, and no UserModel is created.
            UserCreatedDate = loginModel.UserCreatedDate.Value;
            UserUpdatedDate = loginModel.UserUpdatedDate.Value;
            PasswordUpdatedDate = loginModel.PasswordUpdatedDate.Value;
            AccessToken = loginModel.AccessToken;
        }

        public int IdUser { get; private set; }


        public string Username { get; private set; }

        public int PasswordExpiryDays { get; private set; }

        public string Email { get; private set; }

        public int Status { get; private set; }

        public int UserCreatedDate { get; private set; }

        public int UserUpdatedDate { get; private set; }

        public int PasswordUpdatedDate { get; private set; }

        ///  The access token to  check the connection with the server
        public string AccessToken { get; private set; }
    }
}
