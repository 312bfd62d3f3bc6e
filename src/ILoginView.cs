namespace meltetix
{
    /// <summary>
    /// What the login presenter and router use of the login page's binder.
    /// </summary>
    public interface ILoginView
    {
        LoginPage CurrentPage { get; }

        /**
         * Function to enable the login button again
         */
        void EnableLogin();
    }
}
