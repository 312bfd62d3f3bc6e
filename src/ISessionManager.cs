namespace meltetix
{
    /// <summary>
    /// The logged user's session.
    /// </summary>
    public interface ISessionManager
    {
        string AccessToken { get; }
        UserModel UserData { get; set; }
        EmployeeModel EmployeeData { get; set; }
        bool IsUserLogged { get; }

        void SaveSession(LoginModelResponse lm);
        void SaveSession(EmployeeModel em);

        /**
         * Function to restore the session of the last login
         */
        bool GetLastSession();
    }
}
