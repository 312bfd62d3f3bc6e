namespace meltetix
{
    /// <summary>
    /// Callbacks from the login interactor; each request gets a success and an error method.
    /// </summary>
    public interface ILoginOutputActionPresenter
    {
        void ActionLoginEndedWithSuccess();
        void ActionLoginEndedWithError(LoginException exception, EN_RESPONSE_LOGIN loginCode);

        void ActionGetEmployeeEndedWithSuccess();
        void ActionGetEmployeeEndedWithError(EmployeeException ex);
    }
}
