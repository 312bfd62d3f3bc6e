/*
 * Performs the navigation and alerts for the trucks screen, using the view's current page to show
 * alerts, pop back and push a modal map. Moves to the login, home or transport page replace the
 * app's main page with a new navigation page, which discards the current stack. TruckErrorMessage
 * maps each transport error type to its own alert, and unlisted types fall to a general one.
 */
using Xamarin.Forms;

namespace meltetix {
    public class TrucksRouter : ITrucksRouter {

        private ITrucksView _view;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:meltetix.TrucksRouter"/> class.
        /// </summary>
        /// <param name="view">View.</param>
        public TrucksRouter(ITrucksView view)
        {
            _view = view;
        }

        /// <summary>
        /// Shows an error message.
        /// </summary>
        public void ShowErrorMessage(string message = null)
        {
            // A null message falls back to a default text.
            _view.CurrentPage.DisplayAlert("Errore", (message == null ? "Errore. Riprovare." : message), "Ok");
        }

        public void GoToLoginPage() {
            var loginPage = new NavigationPage(new LoginPage());
            // Replacing MainPage drops every page on the current stack.
            Application.Current.MainPage = loginPage;
        }

        public async System.Threading.Tasks.Task TruckErrorMessage(TransportException error) {
            switch (error.Type) {
                case TransportException.Types.authFailed:
                    await _view.CurrentPage.DisplayAlert("Autenticazione fallita", "Autenticazione fallita. Riprovare.", "Ok");
                    break;
                case TransportException.Types.invalidUser:
                    await _view.CurrentPage.DisplayAlert("Credeziali errate", "Le credenziali inserite sono errate. Riprovare.", "Ok");
                    break;
                case TransportException.Types.noConnection:
                    await _view.CurrentPage.DisplayAlert("Problema di connessione", "La connessione internet non sta funzionando correttamente. Riprovare" ,"Ok");
                    break;
                default:
                    await _view.CurrentPage.DisplayAlert("Errore generale", "Si è verificato un errore sconosciuto. Riprovare.", "Ok");
                    break;
            }
        }

        public void GoToHomePage() {
            var homePage = new NavigationPage(new HomePage());
            Application.Current.MainPage = homePage;
        }

        public void GoToTransportPage() {
            var transportPage = new NavigationPage(new TransportPage());
            Application.Current.MainPage = transportPage;
        }

        public void TruckSuccessMessage() {
            _view.CurrentPage.DisplayAlert("Successo", "Truck associato con successo", "Ok");
        }

        /// <summary>
		/// GO BACK
		/// </summary>
		public async void GoBack(){
            // Pops the current page from its navigation stack.
            await _view.CurrentPage.Navigation.PopAsync();
        }

        /// <summary>
		/// Opens a popup map at the given position.
		/// </summary>
		public async void OpenMap(double? lat, double? lon, string title = null){
            // Returns without showing anything if either coordinate is null.
            if (lat == null || lon == null) return;
			var mapPage = new PopupMap(lat, lon, "", "CAMION", null, title);
            // The map is pushed modally through the FormsExtensions helper and carries the given
            // title.
            await FormsExtensions.PushModalSingleAsync(_view.CurrentPage.Navigation, mapPage);
		}
    }
}
