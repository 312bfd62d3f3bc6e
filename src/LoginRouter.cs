/*
 * Handles LoginPresenter's routing. It turns login and employee errors into alert dialogs on the
 * current page, replaces the root page after login, opens settings and opens the online
 * registration link. Each error type has its own message, and unknown types fall back to a general
 * error.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace meltetix
{
    public class LoginRouter : ILoginRouter
    {
        ILoginView _view;

        public LoginRouter(ILoginView view)
        {
            _view = view;
        }

        public async Task LoginErrorMessage(LoginException error)
        {
            // Each alert is awaited, so the returned task completes only after the user dismisses
            // the dialog.
            switch (error.Type)
            {
                case LoginException.Types.authFailed:
                    await _view.CurrentPage.DisplayAlert("Autenticazione fallita", "Autenticazione fallita. Riprovare.", "Ok");
                    break;
                case LoginException.Types.invalidUser:
                    await _view.CurrentPage.DisplayAlert("Credeziali errate", "Le credenziali inserite sono errate. Riprovare.", "Ok");
                    break;
                case LoginException.Types.nointernet:
                    await _view.CurrentPage.DisplayAlert("Problema di connessione", "La connessione internet non sta funzionando correttamente. Riprovare", "Ok");
                    break;
                case LoginException.Types.generic:
                    // For generic errors the Name is compared in lower case, so "Unauthorized"
                    // matches. Each matched name returns after its alert, while an empty or
                    // unmatched name falls through to the general message below.
                    if (!string.IsNullOrWhiteSpace(error.Name))
                    {
                        switch (error.Name.ToLower())
                        {
                            case "unauthorized":
                                await _view.CurrentPage.DisplayAlert("Errore login", "Utente non autorizzato", "Ok");
                                return;
                            case "php fatal error":
                                await _view.CurrentPage.DisplayAlert("Errore login", "Utente non trovato", "Ok");
                                return;
                            // Shows the exception's own message, which LoginPresenter's update
                            // check sets.
                            case "updatemandatory":
                                await _view.CurrentPage.DisplayAlert("Errore login", error.Message, "Ok");
                                return;
                        }
                    }
                    await _view.CurrentPage.DisplayAlert("Errore generale", "Si è verificato un errore sconosciuto. Riprovare.", "Ok");
                    break;
                default:
                    await _view.CurrentPage.DisplayAlert("Errore generale", "Si è verificato un errore sconosciuto. Riprovare.", "Ok");
                    break;
            }
        }

        public async Task GetEmployeeErrorMessage(EmployeeException error)
        {
            switch (error.Type)
            {
                case EmployeeException.Types.authFailed:
                    await _view.CurrentPage.DisplayAlert("Autenticazione fallita", "Autenticazione fallita. Riprovare.", "Ok");
                    break;
                case EmployeeException.Types.invalidUser:
                    await _view.CurrentPage.DisplayAlert("Utente non esistente", "Non è stato possibile trovare questo utente. Riprovare.", "Ok");
                    break;
                case EmployeeException.Types.nointernet:
                    await _view.CurrentPage.DisplayAlert("Problema di connessione", "La connessione internet non sta funzionando correttamente. Riprovare", "Ok");
                    break;
                default:
                    await _view.CurrentPage.DisplayAlert("Errore generale", "Si è verificato un errore sconosciuto. Riprovare.", "Ok");
                    break;
            }
        }

        public void GoToHomePage()
        {
            // Replacing MainPage with a new navigation stack removes the login page, so Back
            // cannot return to it.
            NavigationPage mainPage = new NavigationPage(new HomePage());
            App.Current.MainPage = mainPage;
        }

        public async void GoToSettingsPage()
        {
            SettingsPage sp = new SettingsPage();
            await _view.CurrentPage.Navigation.PushSingleAsync(sp);
        }

        /// <summary>
        /// The alert is started without being awaited.
        /// </summary>
        public void LoginSuccessMessage()
        {
            _view.CurrentPage.DisplayAlert("Successo", "Login effettuato con successo", "Ok");
        }

        public async void GoBack()
        {
            await _view.CurrentPage.Navigation.PopAsync();
        }

        /// <summary>
        /// The address comes from App.RegisterOnlineUrl, and the browser task is not awaited.
        /// </summary>
        public void RegisterOnline()
        {
            Browser.OpenAsync(App.RegisterOnlineUrl);
        }
    }
}
