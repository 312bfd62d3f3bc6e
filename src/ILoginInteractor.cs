namespace meltetix
{
    /// <summary>
    /// Data work of the login page; results come back through the output presenter.
    /// </summary>
    public interface ILoginInteractor
    {
        void DoLogin(LoginViewModel loginVM);
        void DoGetEmployeeData();
    }
}
