using System.Threading.Tasks;

namespace meltetix
{
    /// <summary>
    /// Navigation and dialogs for the login page.
    /// </summary>
    public interface ILoginRouter
    {
        Task LoginErrorMessage(LoginException error);
        Task GetEmployeeErrorMessage(EmployeeException error);
        void GoToHomePage();
        void GoToSettingsPage();
        void GoBack();
        void RegisterOnline();
    }
}
