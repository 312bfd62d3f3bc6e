/*
 * Carries out navigation and alerts for the truck page through the view's CurrentPage. The login,
 * home and transport methods replace Application.Current.MainPage with a new NavigationPage, which
 * discards the current navigation stack. Alerts use DisplayAlert with a single "Ok" button. GoBack
 * and OpenMap are async void, so they return before their navigation finishes.
 */
using FFImageLoading;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace meltetix
{
    public class TruckRouter : ITruckRouter
    {
        private ITruckView _view;
        public TruckRouter(ITruckView view)
        {
            _view = view;
        }

        public void ShowErrorMessage(string message = null)
        {
            // A null message falls back to the generic retry text.
            _view.CurrentPage.DisplayAlert("Errore", message == null ? "Errore. Riprovare." : message, "Ok");
        }

        public void GoToLoginPage()
        {
            var nav = new NavigationPage(new LoginPage());
            Application.Current.MainPage = nav;
        }

        /// <summary>
        /// Each TransportException type gets its own title and text, and any other type gets the
        /// general message.
        /// </summary>
        public async Task TruckErrorMessage(TransportException error)
        {
            switch (error.Type)
            {
                case TransportException.Types.authFailed:
                    await _view.CurrentPage.DisplayAlert("Autenticazione fallita", "Autenticazione fallita. Riprovare.", "Ok");
                    break;
                case TransportException.Types.invalidUser:
                    await _view.CurrentPage.DisplayAlert("Credeziali errate", "Le credenziali inserite sono errate. Riprovare.", "Ok");
                    break;
                case TransportException.Types.noConnection:
                    await _view.CurrentPage.DisplayAlert("Problema di connessione", "La connessione internet non sta funzionando correttamente. Riprovare", "Ok");
                    break;
                default:
                    await _view.CurrentPage.DisplayAlert("Errore generale", "Si è verificato un errore sconosciuto. Riprovare.", "Ok");
                    break;
            }
        }

        public void GoToHomePage()
        {
            var nav = new NavigationPage(new HomePage());
            Application.Current.MainPage = nav;
        }

        public void GoToTransportPage()
        {
            var nav = new NavigationPage(new TransportPage());
            Application.Current.MainPage = nav;
        }

        public void TruckSuccessMessage()
        {
            _view.CurrentPage.DisplayAlert("Successo", "Truck associato con successo", "Ok");
        }

        public async void GoBack()
        {
            await _view.CurrentPage.Navigation.PopAsync();
        }             

        public async void OpenMap(double? lat, double? lon, string title = null)
        {
            // A missing coordinate means nothing is shown, with no alert.
            if (!lat.HasValue || !lon.HasValue)
                return;
            PopupMap popupMap = new PopupMap(lat, lon, "", "CAMION", null, title);
            // The map is pushed as a modal popup through the popup plugin's navigation extension.
            await _view.CurrentPage.Navigation.PushModalSingleAsync(popupMap);
        }
    }
}
