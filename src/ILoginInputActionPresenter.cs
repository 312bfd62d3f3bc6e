namespace meltetix
{
    /// <summary>
    /// Actions the login page forwards to its presenter.
    /// </summary>
    public interface ILoginInputActionPresenter
    {
        /**
         * Function to start the login
         * Params:
         * biometric -> true to use the credentials stored at the last login
         */
        void ActionLoginStarted(bool biometric);
        void ActionGoBack();
        void ActionGoSettings();
        void RegisterOnline();
    }
}
